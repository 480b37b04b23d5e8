/*
 * Builds the registration page in code: a header bar above a scrollable grid cell that a faint
 * logo, the form and a busy overlay share, drawn in that order. Controls bind by property name to
 * the binding context, and styles and colors come from GetResource.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Login
{
    public partial class RegistrationPage : ContentPage
    {
        private Image imgMain;
        private Entry EntryCodigoValidacion;

        /// <summary>
        /// Page resources win over application ones, and a missing key gives null, which casts to
        /// Style but fails when unboxed to Color.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Callers put captions in column 1 and values in column 3, on either side of the 10-unit
        /// gap column.
        /// </summary>
        private Label CreateValueLabel(int row, int column)
        {
            var label = new Label
            {
                Style = (Style)GetResource("LabelThemeStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            return label;
        }

        /// <summary>
        /// Column 1 is the form's middle column, between two 20-unit margins.
        /// </summary>
        private Label CreateInstructionLabel(string text, int row)
        {
            var label = new Label
            {
                Text = text,
                Style = (Style)GetResource("LabelThemeStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            return label;
        }

        private void InitializeComponent()
        {
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            Style = (Style)GetResource("MainBackgroundColor");

            // Header bar
            var titleImage = new Image
            {
                Source = "bartitle.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(titleImage, 0);
            Grid.SetRow(titleImage, 0);

            var titleLabel = new Label
            {
                Text = "Peldeno - Vi",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Style = (Style)GetResource("LabelShellThemeStyle"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(titleLabel, 1);
            Grid.SetRow(titleLabel, 0);

            var titleGrid = new Grid();
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(titleGrid, 0);
            Grid.SetColumn(titleGrid, 1);
            titleGrid.Children.Add(titleImage);
            titleGrid.Children.Add(titleLabel);

            var titleCenterGrid = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
            titleCenterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            titleCenterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleCenterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(titleCenterGrid, 0);
            Grid.SetColumn(titleCenterGrid, 1);
            titleCenterGrid.Children.Add(titleGrid);

            var titleOuterGrid = new Grid
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start
            };
            titleOuterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleOuterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            titleOuterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            titleOuterGrid.Children.Add(titleCenterGrid);

            var headerLabel = new Label
            {
                Text = "Registrar este dispositivo",
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)GetResource("CommonTextColor"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            Grid.SetRow(headerLabel, 0);
            Grid.SetColumn(headerLabel, 1);

            var headerGrid = new Grid
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center
            };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.Children.Add(headerLabel);

            var headerStack = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand };
            headerStack.Children.Add(titleOuterGrid);
            headerStack.Children.Add(headerGrid);

            var headerFrame = new Frame
            {
                BackgroundColor = (Color)GetResource("LightThemeMainBarColor"),
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                CornerRadius = 0f,
                Content = headerStack
            };

            // Background logo
            imgMain = new Image
            {
                Source = "splash_logo.png",
                Opacity = 0.1,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 256d,
                HeightRequest = 256d
            };
            Grid.SetRow(imgMain, 1);
            Grid.SetColumn(imgMain, 0);

            var logoGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            logoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            logoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            logoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Grid.SetRow(logoGrid, 0);
            Grid.SetColumn(logoGrid, 0);
            logoGrid.Children.Add(imgMain);

            // Registration content
            var warningLabel = new Label
            {
                Text = "Aplicación sólo para vigilancia.",
                Style = (Style)GetResource("LabelThemeStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var valuesGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            valuesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            valuesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            valuesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            valuesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            valuesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            for (int i = 0; i < 5; i++)
                valuesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(valuesGrid, 3);
            Grid.SetColumn(valuesGrid, 1);

            string[] valueCaptions = { "Valor 1:", "Valor 2:", "Valor 3:", "Valor 4:", "DV:" };
            string[] valuePaths = { "ValorConf1", "ValorConf2", "ValorConf3", "ValorConf4", "DVConf" };
            for (int i = 0; i < valueCaptions.Length; i++)
            {
                var caption = CreateValueLabel(i, 1);
                caption.Text = valueCaptions[i];
                valuesGrid.Children.Add(caption);

                var value = CreateValueLabel(i, 3);
                value.SetBinding(Label.TextProperty, new Binding(valuePaths[i]));
                valuesGrid.Children.Add(value);
            }

            var errorMarkLabel = new Label
            {
                Text = "*",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Red
            };
            errorMarkLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("MostrarErrorCodigo"));
            Grid.SetRow(errorMarkLabel, 0);
            Grid.SetColumn(errorMarkLabel, 0);

            EntryCodigoValidacion = new Entry
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Keyboard = Keyboard.Text,
                Placeholder = "Ingrese código de validación",
                MaxLength = 8,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)GetResource("EntryQRValueStyle")
            };
            EntryCodigoValidacion.SetBinding(Entry.TextProperty, new Binding("CodigoValidacion"));
            Grid.SetRow(EntryCodigoValidacion, 0);
            Grid.SetColumn(EntryCodigoValidacion, 1);

            var codeGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            codeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            codeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            codeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(codeGrid, 4);
            Grid.SetColumn(codeGrid, 1);
            codeGrid.Children.Add(errorMarkLabel);
            codeGrid.Children.Add(EntryCodigoValidacion);

            var registerButton = new Button
            {
                Text = "Registrar el dispositivo",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                CornerRadius = 20,
                BackgroundColor = (Color)GetResource("LightThemeTextColor3"),
                TextColor = (Color)GetResource("CommonTextColor"),
                ImageSource = new FontImageSource
                {
                    Glyph = "\uE726",
                    FontFamily = (OnPlatform<string>)GetResource("SyncFontIcons"),
                    Size = 30,
                    Color = (Color)GetResource("CommonTextColor")
                }
            };
            registerButton.SetBinding(Button.CommandProperty, new Binding("OnLoginCommand"));
            registerButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("MostrarBoton"));
            Grid.SetRow(registerButton, 5);
            Grid.SetColumn(registerButton, 1);

            var formGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            formGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            for (int i = 0; i < 6; i++)
                formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(formGrid, 1);
            Grid.SetColumn(formGrid, 0);
            formGrid.Children.Add(CreateInstructionLabel("Para poder utilizar la aplicación primero debe registrar este dispositivo con el administrador del fraccionamiento.", 0));
            formGrid.Children.Add(CreateInstructionLabel("Proporcione los siguientes valores a su administrador y luego escriba en el campo de texto el código de confirmación que le devuelva.", 1));
            formGrid.Children.Add(CreateInstructionLabel("Haga click en el bottón 'Registrar el dispositivo' para finalizar.", 2));
            formGrid.Children.Add(valuesGrid);
            formGrid.Children.Add(codeGrid);
            formGrid.Children.Add(registerButton);

            var formOuterGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            formOuterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            formOuterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            formOuterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            formOuterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            formOuterGrid.Children.Add(formGrid);

            var formStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(formStack, 0);
            Grid.SetColumn(formStack, 0);
            formStack.Children.Add(warningLabel);
            formStack.Children.Add(formOuterGrid);

            // Busy indicator
            var busyIndicator = new ActivityIndicator();
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            Grid.SetRow(busyIndicator, 1);
            Grid.SetColumn(busyIndicator, 1);

            var busyLabel = new Label { Text = "Un momento por favor..." };
            Grid.SetRow(busyLabel, 2);
            Grid.SetColumn(busyLabel, 1);

            var busyGrid = new Grid();
            busyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            busyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            busyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            busyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            busyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            busyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            busyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            busyGrid.Children.Add(busyIndicator);
            busyGrid.Children.Add(busyLabel);

            var busyFrame = new Frame
            {
                BackgroundColor = (Color)GetResource("LightThemeGradientStop2Color"),
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                CornerRadius = 20f,
                Content = busyGrid
            };
            Grid.SetRow(busyFrame, 0);
            Grid.SetColumn(busyFrame, 0);

            var busyOuterGrid = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            busyOuterGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
            busyOuterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            busyOuterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(busyOuterGrid, 0);
            Grid.SetColumn(busyOuterGrid, 0);
            busyOuterGrid.Children.Add(busyFrame);

            // Page body
            var bodyGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            bodyGrid.Children.Add(logoGrid);
            bodyGrid.Children.Add(formStack);
            bodyGrid.Children.Add(busyOuterGrid);

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = bodyGrid
            };

            var rootStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            rootStack.Children.Add(headerFrame);
            rootStack.Children.Add(scrollView);

            Content = rootStack;
        }
    }
}
