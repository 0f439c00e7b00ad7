using System.Reflection;

using KeyBoardTestUtility.Helpers;
using KeyBoardTestUtility.ViewModels;

using Microsoft.UI.Xaml.Controls;

namespace KeyBoardTestUtility.Views;

public sealed partial class KeyPage : Page
{
    public KeyViewModel ViewModel
    {
        get;
    }

    public KeyPage()
    {
        // Caching reuses this instance on navigation. Each new instance would add another pair of
        // handlers to the static events.
        NavigationCacheMode = Microsoft.UI.Xaml.Navigation.NavigationCacheMode.Enabled;
        ViewModel = App.GetService<KeyViewModel>();
        this.InitializeComponent();
        KeyboardHockHelpers.KeyDownEventHandler += OnKeyDown;
        KeyboardHockHelpers.KeyUpEventHandler += OnKeyUp;
    }
    private void Clear_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        List<Button> allbuttons = new List<Button>();
        FindAllChildren(allbuttons, this.KeyBoard);
        foreach (Button button in allbuttons)
        {
            if (button != null)
            {
                // The collapsed Templete button supplies the default background.
                button.Background = Templete.Background;
                button.Tag = null;
            }
        }
    }
    private void FindAllChildren<T>(List<T> results, Microsoft.UI.Xaml.DependencyObject startNode)
        where T : Microsoft.UI.Xaml.DependencyObject
    {
        int count = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(startNode);
        for (int i = 0; i < count; i++)
        {
            Microsoft.UI.Xaml.DependencyObject current = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(startNode, i);
            // Subclasses match too, and matched buttons are still searched for children.
            if ((current.GetType().Equals(typeof(T))) || (current.GetType().GetTypeInfo().IsSubclassOf(typeof(T))))
            {
                results.Add((T)current);
            }
            FindAllChildren(results, current);
        }
    }

    private void OnKeyUp(object sender, KeyboardHockHelpers.KeyPressedEventArgs e)
    {
        // The name must equal an x:Name in KeyPage.xaml, e.g. "VKCODE_13" or "VKCODE_13_EX" for
        // the two Enter keys. An unmatched or null sender changes nothing.
        Button? button = FindChild<Button>(KeyBoard, "VKCODE_" + sender?.ToString());
        if (button != null)
        {
            // Released keys keep the accent colour instead of reverting, so every tested key stays
            // marked until Clear.
            button.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush((Windows.UI.Color)Resources["SystemAccentColor"]);
        }
    }
    private void OnKeyDown(object sender, KeyboardHockHelpers.KeyPressedEventArgs e)
    {
        Button? button = FindChild<Button>(KeyBoard, "VKCODE_" + sender?.ToString());
        if (button != null)
        {
            button.Background = new Microsoft.UI.Xaml.Media.SolidColorBrush((Windows.UI.Color)Resources["SystemAccentColorDark2"]);
        }
    }    
    /// <summary>
    /// Searches the visual tree depth-first and returns the first match or null.
    /// </summary>
    public T? FindChild<T>(Microsoft.UI.Xaml.DependencyObject obj, string name) where T : Microsoft.UI.Xaml.FrameworkElement
    {
        for (int i = 0; i < Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
        {
            Microsoft.UI.Xaml.DependencyObject? child = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(obj, i);
            if (child is not null)
            {
                if (child is T element && element.Name.Equals(name))
                {
                    return element;
                }
            }

            T? foundChild = FindChild<T>(child!, name);
            if (foundChild != null)
            {
                return foundChild;
            }
        }
        return null;
    }

}
