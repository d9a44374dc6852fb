using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// XP fills the top bar's level bar; crossing a level shows the level-up panel, whose reward chest
// opens into cards and coins.
public class XpAndLevelUpTests : GameTest
{
    // A player with the given XP (700 more than level 3 needs: 700 of the 750 that level 4 needs)
    // and a skill ready to upgrade: a common card's first upgrade gives 40 % of the level's XP.
    static MenuScene OpenUpgradePopup(int xp = 250 + 500 + 700)
    {
        MenuScene.StartGame();
        MenuScene.ReturningPlayer(2);
        GameData.Instance.addXp(xp);
        GameData.Instance.addCoins(100, "test", false);
        GameData.Instance.addTokens(GameData.Instance.getSkills().PassiveIncreasedHealth.Id, 2);
        var menu = MenuScene.Load();
        MenuScene.Tap(menu.SkillsButton);
        Engine.Run(10);
        MenuScene.Tap(menu.Skills.DisableableButtons[0]);
        return menu;
    }

    [Fact]
    public void UpgradeXpFillsTheBarAcrossALevelAndTheLevelRewardIsClaimed()
    {
        var menu = OpenUpgradePopup();
        Assert.Equal("+300<size=26> XP</size>", menu.Skills.SkillUpgradePopup.XPAmountText.text);

        MenuScene.Tap(menu.Skills.SkillUpgradePopup.UpgradeButton);
        MenuScene.Wait(3);
        Assert.Equal(4, GameData.Instance.getPlayerLevel());
        Assert.Equal("4", menu.TopBar.levelText.text);
        Assert.Equal("5", menu.TopBar.nextLevelText.text);
        Assert.Equal(0.25f, menu.TopBar.levelProgressFill.fillAmount, 3);
        Assert.True(menu.LevelUpReward.Panel.activeSelf);
        Assert.Equal("Level 4", menu.LevelUpReward.LevelText.text);
        Assert.True(menu.LevelUpReward.RewardObject.activeSelf);

        MenuScene.Tap(menu.LevelUpReward.transform.Find("Claim").gameObject);
        Assert.False(menu.LevelUpReward.gameObject.activeSelf);
        MenuScene.Tap(menu.ChestOpening.TapToOpen);
        MenuScene.Wait(6);
        Assert.Equal("x 300", menu.ChestOpening.CurrencyText.text);
        MenuScene.Tap(menu.ChestOpening.ContinueButton);
        Assert.Equal(300, GameData.Instance.getCoins());
        Assert.Empty(Engine.Exceptions);

        Engine.Reset();
        MenuScene.StartGame();
        Assert.Equal(4, GameData.Instance.getPlayerLevel());
        Assert.Equal(4, GameData.Instance.levelRewardGiven);
        Assert.Equal(300, GameData.Instance.getCoins());
    }

    // While the upgrade popup is open the bar previews the level the upgrade reaches; closing it
    // without upgrading shows the real progress again.
    [Fact]
    public void TheBarPreviewsAnUpgradesXpUntilThePopupCloses()
    {
        var menu = OpenUpgradePopup();
        Engine.Run(1);
        Assert.Equal("4", menu.TopBar.levelText.text);
        Assert.True(menu.TopBar.levelUpgradeFill.gameObject.activeSelf);
        Assert.Equal(0.25f, menu.TopBar.levelUpgradeFill.fillAmount, 3);

        MenuScene.PressBack();
        Engine.Run(1);
        Assert.Equal("3", menu.TopBar.levelText.text);
        Assert.False(menu.TopBar.levelUpgradeFill.gameObject.activeSelf);
        Assert.Equal(700f / 750f, menu.TopBar.levelProgressFill.fillAmount, 3);
        Assert.Equal(3, GameData.Instance.getPlayerLevel());
        Assert.Empty(Engine.Exceptions);
    }

    // The levels up to 3 count as rewarded in a new save: reaching level 2 shows the level only.
    [Fact]
    public void NoRewardChestForTheFirstLevels()
    {
        var menu = OpenUpgradePopup(200);
        MenuScene.Tap(menu.Skills.SkillUpgradePopup.UpgradeButton);
        MenuScene.Wait(4);
        Assert.Equal(2, GameData.Instance.getPlayerLevel());
        Assert.Equal("Level 2", menu.LevelUpReward.LevelText.text);
        Assert.False(menu.LevelUpReward.RewardObject.activeSelf);
        MenuScene.Tap(menu.LevelUpReward.transform.Find("Claim").gameObject);
        Assert.False(menu.LevelUpReward.gameObject.activeSelf);
        Assert.False(menu.ChestOpening.gameObject.activeSelf);
        Assert.Equal(3, GameData.Instance.levelRewardGiven);
        Assert.Empty(Engine.Exceptions);
    }

    // A won mission's XP fills the results screen's bar from the old level into the new one, and the
    // level-up panel follows.
    [Fact]
    public void MissionXpFillsTheResultsBarIntoTheNextLevel()
    {
        MissionScene.StartGame();
        GameData.Instance.completeTutorial();
        GameData.Instance.setCompletedLevels(1);
        GameData.Instance.addXp(250 + 500 + 700);
        MissionScene.PlayLevel(1);
        MissionScene scene = MissionScene.Current;
        // The level-up panel's texts, as the results screen's scene holds them.
        LevelUpRewardPanel levelUp = scene.Results.LevelUpRewardPanel;
        levelUp.LevelText = new GameObject("LevelText", typeof(RectTransform)).AddComponent<Text>();
        levelUp.LevelText.transform.SetParent(levelUp.transform);

        scene.AttackButton.OnPointerDown(new PointerEventData(null));
        Assert.True(Engine.RunUntil(() => scene.Results.successScreen.activeSelf, 1200));
        XpLevelProgressHandler bar = scene.Results.StandardResultsXpLevelProgressHandler;
        Assert.Equal("3", bar.currentLevelText.text);
        Assert.Equal("700 / 750", bar.playerXpText.text);

        MenuScene.Wait(4);
        Assert.Equal("4", bar.currentLevelText.text);
        Assert.Equal("5", bar.nextLevelText.text);
        Assert.Equal("80 / 1000", bar.playerXpText.text);
        Assert.Equal(0.08f, bar.levelFillImage.fillAmount, 3);
        Assert.Equal("Level 4", levelUp.LevelText.text);
        Assert.Empty(Engine.Exceptions);
    }
}
