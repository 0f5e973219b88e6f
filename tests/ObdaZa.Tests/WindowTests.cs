using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using ObdaZa.Core;
using Xunit;

namespace ObdaZa.Tests;

public class WindowTests
{
    [AvaloniaFact]
    public async Task Runs_an_operation_from_its_button_and_shows_the_headline()
    {
        var root = Stand.Root();
        var window = Stand.Open();
        Directory.CreateDirectory(Path.Combine(root, "input", "sub"));
        File.WriteAllText(Path.Combine(root, "input", "a.txt"), "a");
        window.ById<Button>("run_list").Press();
        await Stand.Until(() => window.Log().Contains(": готово"));
        Assert.Contains("a.txt", window.Log());
        Assert.Contains("done", window.Named<Avalonia.Controls.Shapes.Ellipse>("StateDot").Classes);
    }
}
