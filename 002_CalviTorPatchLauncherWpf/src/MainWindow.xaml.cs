using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CalviTor.Patch.Launcher.Wpf
{
/// <summary>
/// The client settings window: one heading per category and one control per setting; each change
/// is kept by GameSettings and the file is saved when the window closes.
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// settings.ini sits in the launcher's folder.
    /// </summary>
    private static readonly string SettingsIniPath = Path.Combine(AppContext.BaseDirectory, "settings.ini");

    public MainWindow()
    {
        InitializeComponent();

        GameSettings.Load(SettingsIniPath);

        // "_internal" keys are kept by the launcher itself and are not shown.
        foreach (var category in GameSettings.GetCategories().Where(c => c != "_internal"))
        {
            SettingsPanel.Children.Add(new TextBlock { Text = category, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 12, 0, 4) });

            foreach (var setting in GameSettings.GetByCategory(category))
            {
                SettingsPanel.Children.Add(CreateControl(setting));
            }
        }
    }

    private static FrameworkElement CreateControl(SettingDefinition setting)
    {
        if (setting.Type == SettingType.Bool)
        {
            var checkBox = new CheckBox { Content = setting.Label, ToolTip = setting.Tooltip, IsChecked = GameSettings.Get(setting.Key) == 1 };
            checkBox.Click += (s, e) => GameSettings.Set(setting.Key, checkBox.IsChecked == true ? 1 : 0);
            return checkBox;
        }

        // The choices are shown by their text and stored by their number.
        var comboBox = new ComboBox { ItemsSource = setting.Choices, DisplayMemberPath = "Value", SelectedValuePath = "Key", SelectedValue = GameSettings.Get(setting.Key), ToolTip = setting.Tooltip };
        comboBox.SelectionChanged += (s, e) => GameSettings.Set(setting.Key, (int)comboBox.SelectedValue);

        var panel = new StackPanel();
        panel.Children.Add(new Label { Content = setting.Label, Target = comboBox, ToolTip = setting.Tooltip });
        panel.Children.Add(comboBox);
        return panel;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        GameSettings.Save(SettingsIniPath);
        base.OnClosing(e);
    }
}
}
