/*
 * Tests the menu's skills, gear and weapons panels by tapping their buttons through MenuScene and
 * checking GameData. Each menu is opened as a returning player with two won missions, with coins
 * added before MenuScene.Load, and each panel gets frames to open after its navigation button is
 * tapped. An upgrade spends a skill's tokens and coins together, and it is refused whole when
 * either one runs short. What is equipped and spent is checked again after Engine.Reset to show
 * that it was saved.
 */
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

// In the menu's skills, gear and weapons panels the player upgrades a skill with coins and tokens,
// equips gear in a slot and picks a weapon; locked gear is bought with coins.
public class SkillsAndGearTests : GameTest
{
    /// <summary>
    /// Read from GameData on each use, so it follows the current instance after an Engine.Reset.
    /// </summary>
    static PioneerSkills Skills { get { return GameData.Instance.getSkills(); } }

    /// <summary>
    /// Coins are added after ReturningPlayer and before Load, so the panels first show this
    /// balance; the callers pass 50 and 400, below the 100 and 500 that their tests need.
    /// </summary>
    static MenuScene OpenMenu(int coins)
    {
        MenuScene.StartGame();
        MenuScene.ReturningPlayer(2);
        GameData.Instance.addCoins(coins, "test", false);
        return MenuScene.Load();
    }

    /// <summary>
    /// One frame after the tap lets the panel show the selected skill before its buttons are
    /// checked.
    /// </summary>
    static void Select(SkillsPanelHandler panel, Skill skill)
    {
        MenuScene.Tap(panel.GetSkillButton(skill));
        Engine.Run(1);
    }

    [Fact]
    public void SkillUpgradedWithCoinsAndTokensThenGearAndWeaponEquippedAndSaved()
    {
        MenuScene.StartGame();
        string health = Skills.PassiveIncreasedHealth.Id;
        // Tokens are added before ReturningPlayer and Load, so the skills panel shows them as soon
        // as it opens.
        GameData.Instance.addTokens(health, 3);
        MenuScene.ReturningPlayer(2);
        GameData.Instance.addCoins(1000, "test", false);
        var menu = MenuScene.Load();

        MenuScene.Tap(menu.SkillsButton);
        Engine.Run(10);
        // 3 / 1 means three tokens held against the one that the first upgrade needs.
        Assert.Equal("3 / 1", menu.Skills.GetSkillButton(Skills.PassiveIncreasedHealth).GetComponent<SkillButtonHandler>().ProgressText.text);
        MenuScene.Tap(menu.Skills.DisableableButtons[0]);
        var popup = menu.Skills.SkillUpgradePopup;
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("Increased health", popup.HeaderText.text);
        Assert.Equal("Upgrade for 100", popup.UpgradeCostText.text);
        // The upgrade takes one token and 100 coins: 3 tokens become 2 and 1000 coins become 900.
        // The stored level 1 shows on the button as Lvl 2, one above it.
        MenuScene.Tap(popup.UpgradeButton);
        MenuScene.Wait(3);
        Assert.Equal(1, GameData.Instance.getSkillLevel(health));
        Assert.Equal(2, GameData.Instance.getTokenCount(health));
        Assert.Equal(900, GameData.Instance.getCoins());
        Assert.Equal("Lvl 2", menu.Skills.GetSkillButton(Skills.PassiveIncreasedHealth).GetComponent<SkillButtonHandler>().LevelText.text);
        // The back key closes the upgrade popup.
        MenuScene.PressBack();
        Assert.False(popup.gameObject.activeSelf);

        // The rest in French: the slot popup names the gear.
        Localizer.Instance.loadStrings("fr");
        MenuScene.Tap(menu.GearButton);
        Engine.Run(10);
        // Selecting the health pack and pressing equip opens the slot popup; tapping the first
        // slot puts the pack's id at index 0 of the active skills.
        Select(menu.Gear, Skills.HealthPack);
        MenuScene.Tap(menu.Gear.EquipButton);
        Assert.Equal("Choisissez un emplacement pour Trousse de soins", menu.Gear.PopupSelectEquipSlot.SelectSlotText.text);
        MenuScene.Tap(menu.Gear.PopupSelectEquipSlot.EquipSlotButtons[0]);
        Engine.Run(1);
        Assert.Equal(SkillIds.PLAYER_SKILL_HEALTH_PACK, GameData.Instance.getActiveSkills()[0]);
        Assert.True(menu.Gear.EqippedIndicator.activeSelf);

        MenuScene.Tap(menu.WeaponsButton);
        Engine.Run(10);
        Select(menu.Weapons, Skills.Shotgun);
        MenuScene.Tap(menu.Weapons.EquipButton);
        Assert.Equal(WeaponIds.WEAPON_PLAYER_SHOTGUN, GameData.Instance.getActiveWeapon().id);
        Assert.True(menu.Weapons.EqippedIndicator.activeSelf);
        Assert.Empty(Engine.Exceptions);

        // After the reset, the level, the coins, the active skill and the weapon are read back
        // from the save without loading a menu.
        Engine.Reset();
        MenuScene.StartGame();
        Assert.Equal(1, GameData.Instance.getSkillLevel(health));
        Assert.Equal(900, GameData.Instance.getCoins());
        Assert.Equal(SkillIds.PLAYER_SKILL_HEALTH_PACK, GameData.Instance.getActiveSkills()[0]);
        Assert.Equal(WeaponIds.WEAPON_PLAYER_SHOTGUN, GameData.Instance.getActiveWeapon().id);
    }

    [Fact]
    public void UpgradeRefusedWithoutTokensOrCoins()
    {
        // 50 coins is below the 100 that the first upgrade costs.
        var menu = OpenMenu(50);
        string health = Skills.PassiveIncreasedHealth.Id;
        MenuScene.Tap(menu.SkillsButton);
        Engine.Run(10);
        MenuScene.Tap(menu.Skills.DisableableButtons[0]);
        var popup = menu.Skills.SkillUpgradePopup;

        // No tokens: the upgrade button cannot be pressed.
        Assert.False(popup.UpgradeButton.button.interactable);
        // Tapping the disabled button must leave the level unchanged.
        MenuScene.Tap(popup.UpgradeButton);
        Assert.Equal(0, GameData.Instance.getSkillLevel(health));

        // Tokens but too few coins: nothing is spent and the player is told.
        bool told = false;
        GameData.Instance.NotEnoughCoins += () => told = true;
        GameData.Instance.addTokens(health, 2);
        // The popup is closed and opened again before its button is checked; it is then
        // interactable with the new tokens.
        popup.ClosePopup();
        MenuScene.Tap(menu.Skills.DisableableButtons[0]);
        Assert.True(popup.UpgradeButton.button.interactable);
        MenuScene.Tap(popup.UpgradeButton);
        // The refusal is all or nothing: tokens stay at 2 and coins stay at 50.
        Assert.True(told);
        Assert.Equal(0, GameData.Instance.getSkillLevel(health));
        Assert.Equal(2, GameData.Instance.getTokenCount(health));
        Assert.Equal(50, GameData.Instance.getCoins());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LockedGearIsBoughtWithCoinsBeforeItCanBeEquipped()
    {
        // 400 coins is 100 short of the Charge's 500 unlock cost.
        var menu = OpenMenu(400);
        MenuScene.Tap(menu.GearButton);
        Engine.Run(10);
        Select(menu.Gear, Skills.Charge);
        Assert.True(menu.Gear.LockedSkillPanel.activeSelf);
        Assert.Equal("500", menu.Gear.UnlockCost.text);
        Assert.False(menu.Gear.EquipButton.button.interactable);

        // The unlock button is found by name under the locked panel; with 400 coins the tap is
        // refused and nothing is spent.
        MenuScene.Tap(menu.Gear.LockedSkillPanel.transform.Find("Unlock").gameObject);
        Assert.True(menu.Gear.LockedSkillPanel.activeSelf);
        Assert.Equal(400, GameData.Instance.getCoins());

        GameData.Instance.addCoins(100, "test", false);
        // With exactly 500 coins the purchase goes through: coins drop to 0, the lock panel hides
        // and the equip button turns on.
        MenuScene.Tap(menu.Gear.LockedSkillPanel.transform.Find("Unlock").gameObject);
        Assert.False(menu.Gear.LockedSkillPanel.activeSelf);
        Assert.True(menu.Gear.EquipButton.button.interactable);
        Assert.Equal(0, GameData.Instance.getCoins());
        Assert.Contains(Skills.Charge.Id, GameData.Instance.GetBoughtSkillsIds());
        Assert.Empty(Engine.Exceptions);
    }

    // The badge on a navigation button counts the skills its panel marks as ready to upgrade, each by
    // its own price list (a rare card's second upgrade needs 2 tokens, a common one's 3).
    [Fact]
    public void NavigationBadgeCountsTheSkillsReadyToUpgrade()
    {
        MenuScene.StartGame();
        MenuScene.ReturningPlayer(2);
        // Both skills start at level 1, so the next upgrade for each is its second one.
        GameData.Instance.increaseSkillLevel(Skills.Grenade.Id, 1);
        GameData.Instance.increaseSkillLevel(Skills.HealthPack.Id, 1);
        var menu = MenuScene.Load();
        // NotificationHandlers[1] is taken as the gear button's badge; addTokens updates it
        // without running any frames.
        var gearBadge = menu.NavigationBar.NotificationHandlers[1];
        Assert.False(gearBadge.NotificationObject.activeSelf);

        GameData.Instance.addTokens(Skills.Grenade.Id, 2);
        GameData.Instance.addTokens(Skills.HealthPack.Id, 2);
        Assert.True(gearBadge.NotificationObject.activeSelf);
        // With 2 tokens each, the count of 1 and the panel marks checked below show the grenade as
        // ready and the health pack as not, so the health pack's second upgrade needs more than 2
        // tokens.
        Assert.Equal("1", gearBadge.SkillsCountText.text);

        MenuScene.Tap(menu.GearButton);
        Engine.Run(10);
        Select(menu.Gear, Skills.Grenade);
        // The panel's upgrade mark follows the selected skill: on for the grenade, off for the
        // health pack.
        Assert.True(menu.Gear.UpgradeNotification.activeSelf);
        Select(menu.Gear, Skills.HealthPack);
        Assert.False(menu.Gear.UpgradeNotification.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
}
