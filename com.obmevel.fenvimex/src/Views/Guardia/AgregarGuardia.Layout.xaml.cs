/*
 * Builds the page in code, binding the photo, four text fields, buttons and busy overlay to
 * AgregarGuardiaViewModel.
 */
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia
{
    public partial class AgregarGuardia : ContentPage
    {
        private Entry EntryNombre, EntryApellidoPaterno, EntryApellidoMaterno, EntryCorporacion;

        #region Init
        /// <summary>
        /// The form and busy overlay share one grid cell, so the overlay covers the form while
        /// IsBusy holds.
        /// </summary>
        private void InitializeComponent()
        {
            var recursos = Application.Current.Resources;

            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            this.Style = (Style)recursos["MainBackgroundColor"];
            BindingContext = new AgregarGuardiaViewModel();

            // Barra superior
            var botonCancelar = new Button
            {
                Text = "Cancelar",
                TextColor = (Color)recursos["CommonTextColor"],
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.Transparent,
                ImageSource = new FontImageSource
                {
                    Glyph = "\uE74A",
                    FontFamily = (OnPlatform<string>)recursos["SyncFontIcons"],
                    Size = 25,
                    Color = (Color)recursos["CommonTextColor"]
                }
            };
            botonCancelar.Clicked += OnCancelar;

            var gridLogo = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridLogo.Children.Add(new Image
            {
                Source = "bartitle.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            }, 0, 0);
            gridLogo.Children.Add(new Label
            {
                Text = "Peldeno - Vi",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Style = (Style)recursos["LabelShellThemeStyle"],
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            }, 1, 0);

            var gridEncabezado = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) }
                }
            };
            gridEncabezado.Children.Add(gridLogo, 1, 0);

            var gridBarra = new Grid
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            gridBarra.Children.Add(botonCancelar, 0, 0);
            gridBarra.Children.Add(gridEncabezado, 1, 0);

            var gridTitulo = new Grid
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            gridTitulo.Children.Add(new Label
            {
                Text = "Agregar guardia",
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)recursos["CommonTextColor"],
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            }, 1, 0);

            var barra = new Frame
            {
                BackgroundColor = (Color)recursos["LightThemeMainBarColor"],
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                CornerRadius = 0,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Children = { gridBarra, gridTitulo }
                }
            };

            // Fotografía
            var errorFoto = new Label { Text = "*", TextColor = Color.Red };
            errorFoto.SetBinding(VisualElement.IsVisibleProperty, "MostrarErrorFoto");

            var botonFoto = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                Text = "Tomar fotografía",
                FontAttributes = FontAttributes.Bold,
                CornerRadius = 50,
                BackgroundColor = (Color)recursos["LightThemeTextColor3"],
                TextColor = (Color)recursos["CommonTextColor"],
                ImageSource = new FontImageSource
                {
                    Glyph = "\uE708",
                    FontFamily = (OnPlatform<string>)recursos["SyncFontIcons"],
                    Size = 30,
                    Color = (Color)recursos["CommonTextColor"]
                }
            };
            botonFoto.SetBinding(Button.CommandProperty, "AgregarFotoCommand");

            var gridBotonFoto = new Grid
            {
                Margin = new Thickness(0, 90, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(5) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridBotonFoto.Children.Add(errorFoto, 1, 0);
            gridBotonFoto.Children.Add(botonFoto, 2, 0);

            var imagenFoto = new Image { BackgroundColor = Color.LightGray };
            imagenFoto.SetBinding(Image.SourceProperty, "ImgSrc", BindingMode.TwoWay);

            var bordeFoto = new SfBorder
            {
                Margin = new Thickness(0, 0, 0, 0),
                BorderColor = Color.White,
                BorderWidth = 5,
                CornerRadius = new Thickness(50),
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 100,
                Content = imagenFoto
            };

            var gridFoto = new Grid
            {
                RowSpacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridFoto.Children.Add(gridBotonFoto, 0, 0);
            gridFoto.Children.Add(bordeFoto, 0, 0);

            // Datos del guardia
            var gridDatos = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(20) },
                    new ColumnDefinition { Width = new GridLength(5) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(20) }
                }
            };

            var errorNombre = new Label { Text = "*", TextColor = Color.Red };
            errorNombre.SetBinding(VisualElement.IsVisibleProperty, "MostrarErrorNombre");
            gridDatos.Children.Add(errorNombre, 1, 0);

            EntryNombre = new Entry
            {
                StyleId = "EntryNombre",
                Keyboard = Keyboard.Text,
                Placeholder = "Nombre",
                MaxLength = 25,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)recursos["EntryQRValueStyle"]
            };
            EntryNombre.TextChanged += OnTextChangedToUppercase;
            EntryNombre.SetBinding(Entry.TextProperty, "NombrePila");
            gridDatos.Children.Add(EntryNombre, 2, 0);

            var errorApellidoPaterno = new Label { Text = "*", TextColor = Color.Red };
            errorApellidoPaterno.SetBinding(VisualElement.IsVisibleProperty, "MostrarErrorApellidoPaterno");
            gridDatos.Children.Add(errorApellidoPaterno, 1, 1);

            EntryApellidoPaterno = new Entry
            {
                StyleId = "EntryApellidoPaterno",
                Keyboard = Keyboard.Text,
                Placeholder = "Apellido Paterno",
                MaxLength = 25,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)recursos["EntryQRValueStyle"]
            };
            EntryApellidoPaterno.TextChanged += OnTextChangedToUppercase;
            EntryApellidoPaterno.SetBinding(Entry.TextProperty, "ApellidoPaterno");
            gridDatos.Children.Add(EntryApellidoPaterno, 2, 1);

            var errorApellidoMaterno = new Label { Text = "*", TextColor = Color.Red };
            errorApellidoMaterno.SetBinding(VisualElement.IsVisibleProperty, "MostrarErrorApellidoMaterno");
            gridDatos.Children.Add(errorApellidoMaterno, 1, 2);

            EntryApellidoMaterno = new Entry
            {
                StyleId = "EntryApellidoMaterno",
                Keyboard = Keyboard.Text,
                Placeholder = "Apellido Materno",
                MaxLength = 25,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)recursos["EntryQRValueStyle"]
            };
            EntryApellidoMaterno.TextChanged += OnTextChangedToUppercase;
            EntryApellidoMaterno.SetBinding(Entry.TextProperty, "ApellidoMaterno");
            gridDatos.Children.Add(EntryApellidoMaterno, 2, 2);

            var errorCorporacion = new Label { Text = "*", TextColor = Color.Red };
            errorCorporacion.SetBinding(VisualElement.IsVisibleProperty, "MostrarErrorCorporacion");
            gridDatos.Children.Add(errorCorporacion, 1, 3);

            EntryCorporacion = new Entry
            {
                StyleId = "EntryCorporacion",
                Keyboard = Keyboard.Text,
                Placeholder = "Corporación",
                MaxLength = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)recursos["EntryQRValueStyle"]
            };
            EntryCorporacion.TextChanged += OnTextChangedToUppercase;
            EntryCorporacion.SetBinding(Entry.TextProperty, "NombreCorporacion");
            gridDatos.Children.Add(EntryCorporacion, 2, 3);

            // Botones de acción
            var botonRegistrar = new Button
            {
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0),
                Text = "Registrar",
                WidthRequest = 125,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                FontAttributes = FontAttributes.Bold,
                CornerRadius = 50,
                BackgroundColor = (Color)recursos["LightThemeTextColor3"],
                TextColor = (Color)recursos["CommonTextColor"],
                ImageSource = new FontImageSource
                {
                    Glyph = "\uE72E",
                    FontFamily = (OnPlatform<string>)recursos["SyncFontIcons"],
                    Size = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    Color = (Color)recursos["FontColorGreen"]
                }
            };
            botonRegistrar.SetBinding(Button.CommandProperty, "RegistrarDatosCommand");

            var botonCancelarRegistro = new Button
            {
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0),
                Text = "Cancelar",
                WidthRequest = 125,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                FontAttributes = FontAttributes.Bold,
                CornerRadius = 50,
                BackgroundColor = (Color)recursos["LightThemeTextColor3"],
                TextColor = (Color)recursos["CommonTextColor"],
                ImageSource = new FontImageSource
                {
                    Glyph = "\uE76B",
                    FontFamily = (OnPlatform<string>)recursos["SyncFontIcons"],
                    Size = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    Color = (Color)recursos["FontColorRed"]
                }
            };
            botonCancelarRegistro.SetBinding(Button.CommandProperty, "CancelarRegistroCommand");

            var gridBotones = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 20, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(10) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridBotones.Children.Add(botonRegistrar, 1, 0);
            gridBotones.Children.Add(botonCancelarRegistro, 3, 0);

            var formulario = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { gridFoto, gridDatos, gridBotones }
            };

            // Indicador de espera
            var indicador = new ActivityIndicator();
            indicador.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");

            var gridEspera = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(20) }
                }
            };
            gridEspera.Children.Add(indicador, 1, 1);
            gridEspera.Children.Add(new Label { Text = "Un momento por favor..." }, 1, 2);

            var marcoEspera = new Frame
            {
                BackgroundColor = (Color)recursos["LightThemeGradientStop2Color"],
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                CornerRadius = 20,
                Content = gridEspera
            };

            var capaEspera = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            capaEspera.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            capaEspera.Children.Add(marcoEspera, 0, 0);

            var gridContenido = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            gridContenido.Children.Add(formulario, 0, 0);
            gridContenido.Children.Add(capaEspera, 0, 0);

            Content = new StackLayout
            {
                Children =
                {
                    barra,
                    new ScrollView { Content = gridContenido }
                }
            };
        }
        #endregion
    }
}
