// Stand-in for MaterialDesignThemes (not served by the package registries here): the icon and
// snackbar that FileDiaryWindow and MessageWindow use, written from those windows. PackIcon is a
// blank placeholder of a fixed icon size for the icon art; Snackbar shows each queued message
// for a few seconds.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(nameof(Kind), typeof(string), typeof(PackIcon));

        static PackIcon()
        {
            WidthProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
            HeightProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
        }

        public string Kind
        {
            get => (string)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }

    public class SnackbarMessageQueue
    {
        internal event Action<object> Queued;

        public void Enqueue(object content) => Queued?.Invoke(content);
    }

    public class Snackbar : ContentControl
    {
        private SnackbarMessageQueue messageQueue;

        public SnackbarMessageQueue MessageQueue
        {
            get => messageQueue;
            set
            {
                messageQueue = value;
                messageQueue.Queued += Show;
            }
        }

        private void Show(object content)
        {
            Content = content;
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            timer.Tick += (sender, e) => { timer.Stop(); Content = null; };
            timer.Start();
        }
    }

    public class MessageQueueExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider) => new SnackbarMessageQueue();
    }
}
