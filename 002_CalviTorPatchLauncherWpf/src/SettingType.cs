namespace CalviTor.Patch.Launcher.Wpf
{
/// <summary>
/// How a setting is shown: a Bool is a checkbox holding 0 or 1, a Choice one of its listed values.
/// </summary>
public enum SettingType
{
    Bool,
    Choice
}
}
