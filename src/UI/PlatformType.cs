/// <summary>
/// Platform choices; member order gives Switch 0, PS4 1 and PC 2.
/// </summary>
public enum PlatformType
{
    Switch,
    PS4,
    PC
}
