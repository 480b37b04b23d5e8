/*
 * Builds a reusable footer for a popup on the ConsultaBitacora page: two pill-shaped buttons,
 * labelled Filtrar and Cancelar, centred side by side in a grid. The static method returns a
 * DataTemplate whose factory creates new controls each time it is instantiated. Each button's
 * Command is bound by name to a command on whatever BindingContext the footer inherits. Colours
 * and the icon font family are read from application resources when the template is instantiated,
 * so Application.Current must exist and hold those keys by then.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia
{
    public partial class ConsultaBitacora : ContentPage
    {
        /// <summary>
        /// Static, so it can be called without a page instance; calling it only creates the
        /// template, and none of the resource lookups below run until the template's content is
        /// created.
        /// </summary>
        public static DataTemplate LoadFooterTemplate()
        {
            // The lambda runs once per CreateContent call, so every footer gets its own pair of
            // buttons and bindings rather than shared instances.
            return
                        new DataTemplate(() =>
                        {
                            // Boton para filtrar
                            var botonFiltrar = new Button()
                            {
                                Text = "Filtrar",
                                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0),
                                WidthRequest = 125,
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                                FontAttributes = FontAttributes.Bold,
                                CornerRadius = 50,
                                BackgroundColor = (Color)Application.Current.Resources["LightThemeTextColor3"],
                                TextColor = (Color)Application.Current.Resources["CommonTextColor"],
                                ImageSource = new FontImageSource() {
                                    Glyph = "\uE72E",
                                    FontFamily = (OnPlatform<string>)Application.Current.Resources["SyncFontIcons"],
                                    Size = (double)new FontSizeConverter().ConvertFromInvariantString("Large"),
                                    Color = (Color)Application.Current.Resources["FontColorGreen"]
                                }
                            };
                            // The binding has no Source, so the path resolves against the
                            // inherited BindingContext; if that context has no such property, the
                            // Command stays unset.
                            botonFiltrar.SetBinding(Button.CommandProperty, new Binding("AplicarFiltroCommand"));

                            // Boton para cancelar
                            var botonCancelar = new Button()
                            {
                                Text = "Cancelar",
                                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 0),
                                WidthRequest = 125,
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                                FontAttributes = FontAttributes.Bold,
                                CornerRadius = 50,
                                BackgroundColor = (Color)Application.Current.Resources["LightThemeTextColor3"],
                                TextColor = (Color)Application.Current.Resources["CommonTextColor"],
                                ImageSource = new FontImageSource() {
                                    Glyph = "\uE76B",
                                    FontFamily = (OnPlatform<string>)Application.Current.Resources["SyncFontIcons"],
                                    Size = (double)new FontSizeConverter().ConvertFromInvariantString("Large"),
                                    Color = (Color)Application.Current.Resources["FontColorRed"]
                                }
                            };
                            // This command is resolved against the same inherited context as the
                            // filter button, so both actions must live on one view model.
                            botonCancelar.SetBinding(Button.CommandProperty, new Binding("CancelarPopupCommand"));

                            // HorizontalOptions End places the grid at the trailing edge of the
                            // area the popup gives the footer, and CenterAndExpand centres it
                            // vertically in any spare height.
                            return new StackLayout() // Contenedor en el popup
                            {
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.End,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Children =
                    {
                        new Grid() // Grid del contenido en el popup
                        {
                            // The two star columns split leftover width equally, which centres the
                            // buttons. With both buttons at their 125 width request and the
                            // 10-unit gap, the middle takes 260 units, so in a 400-wide grid each
                            // outer column gets 70. The star rows do the same vertically around
                            // the Auto row 1, and the Add tuples give the column first, then the
                            // row.
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(0, 0, 0, 0),
                            RowDefinitions =
                            {
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                new RowDefinition { Height = GridLength.Auto },
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }

                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }, // Para Boton de Filtrar
                                new ColumnDefinition { Width = new GridLength(10) }, // Espaciado entre botones
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }, // Para Boton de Cancelar
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            },
                            Children =
                            {
                                { botonFiltrar, 1, 1 },
                                { botonCancelar, 3, 1 },
                            }
                        }
                    }
                            };
                        });
        }
    }
}
