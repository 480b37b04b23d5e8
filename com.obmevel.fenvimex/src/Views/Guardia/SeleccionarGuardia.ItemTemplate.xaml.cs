/*
 * Builds, in code, the row template for the SeleccionarGuardia page's list of guards: each row is
 * a ViewCell around a five-column grid holding a select button, a divider, the guard's full name,
 * a second divider and a delete button. Row values come from bindings on each item (StyleRenglon,
 * BotonImageSource, BotonTexto, BotonColor, NombreCompletoGuardia, IdGuardia). Both commands are
 * read from the BindingContext of SeleccionarGuardia1 and receive the item's IdGuardia. Fixed
 * colors, styles and the icon font are looked up by key through ObtenerRecurso.
 */
using com.obmevel.fenvimex.Controllers;
using com.obmevel.fenvimex.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.obmevel.fenvimex.Views.Guardia
{
    public partial class SeleccionarGuardia : ContentPage
    {
        /// <summary>
        /// Checks the page's own Resources before the application's, so a page entry overrides an
        /// application entry with the same key, and returns null when neither has the key. Callers
        /// cast the result straight to Color, Style or OnPlatform&lt;string&gt;, so each key must
        /// exist with that type; a missing Color key makes the unboxing cast throw.
        /// </summary>
        object ObtenerRecurso(string clave)
        {
            if (Resources != null && Resources.TryGetValue(clave, out var valor))
                return valor;
            // Testing Application.Current for null lets the lookup fall through to null instead of
            // throwing when no application instance is set.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(clave, out valor))
                return valor;
            return null;
        }

        /// <summary>
        /// The lambda runs once for each cell the list creates, so every row gets its own controls;
        /// rows share only the resource objects that ObtenerRecurso returns.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid gridRenglon = new Grid();
                gridRenglon.SetBinding(VisualElement.StyleProperty, "StyleRenglon");

                // Column 0 is 90 wide for the select button, columns 1 and 3 are 1-wide dividers,
                // column 4 sizes to the 40-wide delete grid, and the star column 2 takes the rest,
                // e.g. 360 − 90 − 1 − 1 − 40 = 228 for the name before column spacing.
                gridRenglon.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
                gridRenglon.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
                gridRenglon.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gridRenglon.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });
                gridRenglon.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // One 50-high row fixes the height of every cell; the 40-high inner grids are
                // centered in it.
                gridRenglon.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

                Grid gridSeleccionarGuardia = new Grid
                {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(gridSeleccionarGuardia, 0);

                gridSeleccionarGuardia.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                gridSeleccionarGuardia.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

                Button botonSeleccionarGuardia = new Button();
                Grid.SetRow(botonSeleccionarGuardia, 0);
                Grid.SetColumn(botonSeleccionarGuardia, 0);
                botonSeleccionarGuardia.SetBinding(Button.ImageSourceProperty, "BotonImageSource");
                // With the source set, the path is resolved on SeleccionarGuardia1 rather than on
                // the row, whose BindingContext is the list item.
                botonSeleccionarGuardia.SetBinding(Button.CommandProperty, new Binding("BindingContext.ActivarGuardiaCommand", source: SeleccionarGuardia1));
                // Passing IdGuardia tells the shared command which guard the tapped row stands
                // for.
                botonSeleccionarGuardia.SetBinding(Button.CommandParameterProperty, "IdGuardia");
                // Places the image to the left of the text with zero spacing between them.
                botonSeleccionarGuardia.ContentLayout = (Button.ButtonContentLayout)new Button.ButtonContentTypeConverter().ConvertFromInvariantString("Left,0");
                botonSeleccionarGuardia.SetBinding(Button.TextProperty, "BotonTexto");
                botonSeleccionarGuardia.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
                botonSeleccionarGuardia.CornerRadius = 50;
                botonSeleccionarGuardia.SetBinding(VisualElement.BackgroundColorProperty, "BotonColor");
                botonSeleccionarGuardia.TextColor = (Color)ObtenerRecurso("CommonTextColor");

                gridSeleccionarGuardia.Children.Add(botonSeleccionarGuardia);
                gridRenglon.Children.Add(gridSeleccionarGuardia);

                // WidthRequest 1 matches the 1-wide column it sits in, and End keeps it on that
                // column's right edge.
                BoxView boxview1 = new BoxView
                {
                    Style = (Style)ObtenerRecurso("BoxViewGridVerticalBar"),
                    WidthRequest = 1,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetColumn(boxview1, 1);
                gridRenglon.Children.Add(boxview1);

                Label labelIdNombreGuardia = new Label();
                Grid.SetColumn(labelIdNombreGuardia, 2);
                labelIdNombreGuardia.SetBinding(Label.TextProperty, "NombreCompletoGuardia");
                labelIdNombreGuardia.FontAttributes = FontAttributes.None;
                labelIdNombreGuardia.Style = (Style)ObtenerRecurso("LabelListThemeStyle");
                labelIdNombreGuardia.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                labelIdNombreGuardia.VerticalOptions = LayoutOptions.FillAndExpand;
                labelIdNombreGuardia.HorizontalOptions = LayoutOptions.FillAndExpand;
                labelIdNombreGuardia.HorizontalTextAlignment = TextAlignment.Start;
                labelIdNombreGuardia.VerticalTextAlignment = TextAlignment.Center;
                gridRenglon.Children.Add(labelIdNombreGuardia);

                BoxView boxview2 = new BoxView
                {
                    Style = (Style)ObtenerRecurso("BoxViewGridVerticalBar"),
                    WidthRequest = 1,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetColumn(boxview2, 3);
                gridRenglon.Children.Add(boxview2);

                Grid gridBorrarGuardia = new Grid
                {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(gridBorrarGuardia, 4);

                // The fixed 40 by 40 size is what gives the Auto column 4 its width.
                gridBorrarGuardia.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
                gridBorrarGuardia.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

                Button botonBorrarGuardia = new Button();
                Grid.SetRow(botonBorrarGuardia, 0);
                Grid.SetColumn(botonBorrarGuardia, 0);
                botonBorrarGuardia.SetBinding(Button.CommandProperty, new Binding("BindingContext.BorrarGuardiaCommand", source: SeleccionarGuardia1));
                botonBorrarGuardia.SetBinding(Button.CommandParameterProperty, "IdGuardia");
                // The empty text leaves only the icon visible on this button.
                botonBorrarGuardia.Text = "";
                botonBorrarGuardia.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
                botonBorrarGuardia.CornerRadius = 20;
                botonBorrarGuardia.BackgroundColor = (Color)ObtenerRecurso("LightThemeTextColor3");
                botonBorrarGuardia.TextColor = (Color)ObtenerRecurso("CommonTextColor");
                // OnPlatform<string> converts implicitly to the font family string for the running
                // platform.
                botonBorrarGuardia.ImageSource = new FontImageSource
                {
                    Glyph = "\uE736",
                    FontFamily = (OnPlatform<string>)ObtenerRecurso("SyncFontIcons"),
                    Size = 20,
                    Color = (Color)ObtenerRecurso("FontColorRedish")
                };

                gridBorrarGuardia.Children.Add(botonBorrarGuardia);
                gridRenglon.Children.Add(gridBorrarGuardia);

                // The template wraps the grid in a ViewCell because the list expects each template
                // to produce a cell, not a bare view.
                ViewCell celda = new ViewCell
                {
                    View = gridRenglon
                };
                return celda;
            });
        }
    }
}
