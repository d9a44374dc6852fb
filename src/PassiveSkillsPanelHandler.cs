/// <summary>
/// Treats any unlocked skill as equipped, and reports a skills-menu event to SWRVE on each enable.
/// </summary>
public class PassiveSkillsPanelHandler : SkillsPanelHandler
{
    protected override bool isSkillEquipped(Skill skill)
    {
       return !skill.IsLocked();
    }
       
    protected override void OnEnable()
    {
        base.OnEnable();

        SWRVE.SendEvent("menu.enterSkills");
        SWRVE.SendUserAttributes();
    }
}
