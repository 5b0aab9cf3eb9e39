/// <summary>
/// Screen aspect ratios that GameCanvas tells apart: landscape ones first, then portrait.
/// </summary>
public enum AspectRatio
{
    FourByThree,
    SixteenByNine,
    SixTeenByTen,
    ThreeByFour,
    NineBySixteen,
    TenBySixteen,
}
