/// <summary>
/// Short name for the "no building" value of BaseBuildingType, as the menu base panel spells it.
/// </summary>
public static class eBuilding
{
    public const BaseBuildingType NONE = BaseBuildingType.BUILDING_NONE;
}
