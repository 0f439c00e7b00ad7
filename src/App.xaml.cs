using KeyBoardTestUtility.Helpers;
using KeyBoardTestUtility.ViewModels;
using KeyBoardTestUtility.Views;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace KeyBoardTestUtility;

public partial class App : Application
{
    private static readonly IServiceProvider Services = new ServiceCollection()
        .AddTransient<KeyViewModel>()
        .BuildServiceProvider();

    public App()
    {
        InitializeComponent();
    }

    public static T GetService<T>() where T : class
    {
        return Services.GetRequiredService<T>();
    }

    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        Frame frame = new Frame();
        frame.Navigate(typeof(KeyPage));
        Window window = new Window
        {
            Content = frame
        };
        // The hook calls back on the thread that installed it: this, the UI thread.
        KeyboardHockHelpers.Start();
        window.Closed += (sender, e) => KeyboardHockHelpers.Stop();
        window.Activate();
    }
}
