/*
 * Builds the row layout for the page's log list in code, without XAML. It returns a ViewCell whose
 * grid holds a shadowed card with a thin separator strip beneath it. The card stacks a two-row,
 * three-column grid over a property line. That grid holds the visitor name and type, the access
 * date and time, the vehicle plate, brand and color, the pass and slot numbers, a round
 * access-mode badge and a detail button. Almost every value, color and visibility comes from a
 * binding path on the row's binding context, so the template holds no data of its own. Fixed
 * colors and styles are fetched through ObtenerRecurso, which checks the page's resources before
 * the application's.
 */
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia
{
    public partial class ConsultaBitacora : ContentPage
    {
		/// <summary>
		/// Each call builds a new ViewCell and a new view tree, so no views are shared between
		/// rows. The build order matters only for grid children that share a cell, because later
		/// children are drawn over earlier ones.
		/// </summary>
		private object LoadItemTemplate()
		{
			var cell = new ViewCell();
			var rootgrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			// The root grid has one star column, an auto-height row 0 for the card and a fixed
			// 10-unit row 1 for the separator, so rows stay 10 units apart whatever the card's
			// height.
			rootgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			rootgrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			rootgrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });

			// The separator is 3 units tall and pinned to the top of the 10-unit row, which leaves
			// 7 units of empty space below it before the next row.
			var boxSeparador = new BoxView
			{
				BackgroundColor = ObtenerRecurso<Color>("LightThemeTextColor3"),
				HeightRequest = 3,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			boxSeparador.SetValue(Grid.ColumnProperty, 0);
			boxSeparador.SetValue(Grid.RowProperty, 1);
			rootgrid.Children.Add(boxSeparador);

			// Start alignment on both axes lets the card size to its content instead of stretching
			// across the row. The padding is 10 on the left, 5 on the top and bottom, and 0 on the
			// right, because the detail button already fills the right edge.
			var frameInfo = new Frame
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				CornerRadius = 5,
				Padding = new Thickness(10, 5, 0, 5),
				BackgroundColor = ObtenerRecurso<Color>("BackgroundColor"),
				HasShadow = true
			};
			frameInfo.SetValue(Grid.ColumnProperty, 0);
			frameInfo.SetValue(Grid.RowProperty, 0);

			var infoData = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};

			// Column 0 (star) holds the name and vehicle blocks, column 1 (auto) holds the date
			// and pass/slot blocks, and column 2 (fixed 35) holds the button and badge. Column 1
			// takes its content width first, and column 0 receives whatever width remains.
			var gridRow1 = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
			gridRow1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			gridRow1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			gridRow1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
			gridRow1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridRow1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			// The button shows a ">" glyph on a transparent background, with zero margin so it
			// fills its 35-unit column.
			var btnVerDetalle = new Button
			{
				Text = ">",
				BackgroundColor = Color.Transparent,
				FontSize = 20,
				TextColor = ObtenerRecurso<Color>("LightThemeMainBarColor"),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 0, 0, 0)
			};
			// The button spans both rows of column 2, so the whole right strip of the card can be
			// tapped. The badge added next shares column 2, row 0, and is drawn on top of the
			// button's upper part.
			btnVerDetalle.SetValue(Grid.ColumnProperty, 2);
			btnVerDetalle.SetValue(Grid.RowProperty, 0);
			btnVerDetalle.SetValue(Grid.RowSpanProperty, 2);
			// The cell's own binding context is the row item, so the command is reached through
			// the BindingContext of the element named PaginaBase. This points the button at the
			// page-level command rather than at a property on the item.
			btnVerDetalle.SetBinding(Button.CommandProperty, new Binding
			{
				Path = "BindingContext.RegistroSeleccionadoCommand",
				Source = this.FindByName<Element>("PaginaBase")
			});
			// This binding has no Source, so it resolves against the row item and passes that
			// item's ID to the command.
			btnVerDetalle.SetBinding(Button.CommandParameterProperty, new Binding
			{
				Path = "ID"
			});
			gridRow1.Children.Add(btnVerDetalle);

			// The badge is 20 by 20 with a corner radius of 20 on every corner, so the corners
			// meet and it renders as a circle. A padding of 4 on each side leaves a 12 by 12 area
			// for the image.
			var borderModoAcceso = new SfBorder();
			borderModoAcceso.SetValue(Grid.ColumnProperty, 2);
			borderModoAcceso.SetValue(Grid.RowProperty, 0);
			borderModoAcceso.SetValue(View.MarginProperty, new Thickness(0, 0, 0, 0));
			borderModoAcceso.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(4, 4, 4, 4));
			borderModoAcceso.SetValue(SfBorder.HasShadowProperty, true);
			borderModoAcceso.SetValue(SfBorder.BorderColorProperty, Color.LightGray);
			borderModoAcceso.SetValue(SfBorder.BorderWidthProperty, 1d);
			borderModoAcceso.SetValue(SfBorder.CornerRadiusProperty, new Thickness(20, 20, 20, 20));
			borderModoAcceso.SetValue(VisualElement.HeightRequestProperty, 20.0);
			borderModoAcceso.SetValue(VisualElement.WidthRequestProperty, 20.0);
			borderModoAcceso.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
			borderModoAcceso.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
			// The border background and, below, the image background both bind to
			// ColorLetraTipoModoAcceso. As a result, the badge and its icon show one solid fill
			// color.
			borderModoAcceso.SetBinding(SfBorder.BackgroundColorProperty, new Binding
			{
				Path = "ColorLetraTipoModoAcceso"
			});
			var imgModoAcceso = new Image();
			imgModoAcceso.SetBinding(VisualElement.BackgroundColorProperty, new Binding
			{
				Path = "ColorLetraTipoModoAcceso"
			});
			imgModoAcceso.SetBinding(Image.SourceProperty, new Binding
			{
				Path = "ImgModoAcceso"
			});
			// The image is set as the border's content through the bindable ContentProperty before
			// the border is added to the grid.
			borderModoAcceso.SetValue(ContentView.ContentProperty, imgModoAcceso);
			gridRow1.Children.Add(borderModoAcceso);

			// This block sits in column 0, row 0. It stacks the name label, a horizontal "type -
			// mode" line and a fixed 110-wide, 3-tall colored bar used as an underline.
			var stkNombreVisitanteHora = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			stkNombreVisitanteHora.SetValue(Grid.ColumnProperty, 0);
			stkNombreVisitanteHora.SetValue(Grid.RowProperty, 0);
			var lblNombreVisitante = new Label { FontSize = 13 };
			lblNombreVisitante.SetBinding(Label.TextProperty, new Binding
			{
				Path = "NombreVisita"
			});
			stkNombreVisitanteHora.Children.Add(lblNombreVisitante);
			var stlTipoVisitante = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill
			};
			var lblTipoVisitante = new Label
			{
				FontSize = 13,
				FontAttributes = FontAttributes.Bold
			};
			lblTipoVisitante.SetBinding(Label.TextProperty, new Binding
			{
				Path = "TipoVisitante"
			});
			// The type label takes both its text and its text color from the row item, so each
			// visitor type can carry its own color.
			lblTipoVisitante.SetBinding(Label.TextColorProperty, new Binding
			{
				Path = "ColorLetraTipoVistante"
			});
			stlTipoVisitante.Children.Add(lblTipoVisitante);
			// The "-" separator label has no binding or visibility rule, so it stays visible even
			// when the type or mode text is empty.
			var lblTipoVisitanteSeparador = new Label { Text = "-" };
			stlTipoVisitante.Children.Add(lblTipoVisitanteSeparador);
			var lblModoRegistro = new Label { FontSize = 13 };
			lblModoRegistro.SetBinding(Label.TextProperty, new Binding
			{
				Path = "ModoRegistro"
			});
			stlTipoVisitante.Children.Add(lblModoRegistro);
			stkNombreVisitanteHora.Children.Add(stlTipoVisitante);
			var boxTipoVisitante = new BoxView
			{
				BackgroundColor = ObtenerRecurso<Color>("LightThemeMainBarColor"),
				WidthRequest = 110,
				HeightRequest = 3,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Start
			};
			stkNombreVisitanteHora.Children.Add(boxTipoVisitante);
			gridRow1.Children.Add(stkNombreVisitanteHora);

			// This block sits in column 1, row 0, and uses a one-column grid. Its row 0 holds the
			// date and its row 1 holds the time and time-zone labels side by side, 2 units apart.
			var stkFechaAcceso = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			stkFechaAcceso.SetValue(Grid.ColumnProperty, 1);
			stkFechaAcceso.SetValue(Grid.RowProperty, 0);
			var gridFechaAcceso = new Grid
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			gridFechaAcceso.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			gridFechaAcceso.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridFechaAcceso.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var lblFechaAcceso = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			lblFechaAcceso.SetValue(Grid.ColumnProperty, 0);
			lblFechaAcceso.SetValue(Grid.RowProperty, 0);
			lblFechaAcceso.SetBinding(Label.TextProperty, new Binding
			{
				Path = "FechaAcceso"
			});
			gridFechaAcceso.Children.Add(lblFechaAcceso);
			var stlHoraAcceso = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(0),
				Spacing = 2,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			stlHoraAcceso.SetValue(Grid.ColumnProperty, 0);
			stlHoraAcceso.SetValue(Grid.RowProperty, 1);
			var lblHoraAcceso = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Center
			};
			lblHoraAcceso.SetBinding(Label.TextProperty, new Binding
			{
				Path = "HoraAcceso"
			});
			stlHoraAcceso.Children.Add(lblHoraAcceso);
			var lblUsoHorario = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start
			};
			lblUsoHorario.SetBinding(Label.TextProperty, new Binding
			{
				Path = "UsoHorario"
			});
			stlHoraAcceso.Children.Add(lblUsoHorario);
			gridFechaAcceso.Children.Add(stlHoraAcceso);
			stkFechaAcceso.Children.Add(gridFechaAcceso);
			gridRow1.Children.Add(stkFechaAcceso);

			// This block sits in column 0, row 1. It stacks an access-type icon followed by the
			// plate label, then a brand-and-color line.
			var stkVehiculo = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			stkVehiculo.SetValue(Grid.ColumnProperty, 0);
			stkVehiculo.SetValue(Grid.RowProperty, 1);
			var gridVehiculo = new Grid
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			gridVehiculo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			gridVehiculo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			gridVehiculo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var stlPlaca = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				Padding = new Thickness(0)
			};
			stlPlaca.SetValue(Grid.ColumnProperty, 0);
			stlPlaca.SetValue(Grid.RowProperty, 0);
			var stlPlacaInfo = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start
			};
			var imgPlaca = new Image
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			imgPlaca.SetBinding(Image.SourceProperty, new Binding
			{
				Path = "ImgTipoAcceso"
			});
			stlPlacaInfo.Children.Add(imgPlaca);
			var lblPlaca = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			lblPlaca.SetBinding(Label.TextProperty, new Binding
			{
				Path = "Placa"
			});
			// Only the plate text is hidden by BlnMostrarPlaca; the access-type icon beside it
			// stays visible regardless.
			lblPlaca.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarPlaca"
			});
			stlPlacaInfo.Children.Add(lblPlaca);
			stlPlaca.Children.Add(stlPlacaInfo);

			var stlMarcaColor = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start
			};
			var stlMarca = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start
			};
			// Visibility is bound on the brand's whole stack, so hiding the brand also hides the
			// vertical divider bar that follows it.
			stlMarca.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarMarca"
			});
			var lblMarca = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			lblMarca.SetBinding(Label.TextProperty, new Binding
			{
				Path = "Marca"
			});
			stlMarca.Children.Add(lblMarca);
			// The divider is a 1-wide, 20-tall bar styled by the BoxViewGridVerticalBar resource.
			// Its explicit size and alignment are set in the same initializer as the Style and
			// apply to the bar.
			var boxMarca = new BoxView
			{
				Style = ObtenerRecurso<Style>("BoxViewGridVerticalBar"),
				WidthRequest = 1,
				HeightRequest = 20,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start
			};
			stlMarca.Children.Add(boxMarca);
			stlMarcaColor.Children.Add(stlMarca);
			var stlColor = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start
			};
			// The color stack has its own visibility flag, so either vehicle detail can appear
			// without the other.
			stlColor.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarColor"
			});
			var lblColor = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			lblColor.SetBinding(Label.TextProperty, new Binding
			{
				Path = "Color"
			});
			stlColor.Children.Add(lblColor);
			stlMarcaColor.Children.Add(stlColor);
			stlPlaca.Children.Add(stlMarcaColor);
			gridVehiculo.Children.Add(stlPlaca);
			stkVehiculo.Children.Add(gridVehiculo);
			gridRow1.Children.Add(stkVehiculo);

			// This block sits in column 1, row 1, beneath the date block. It holds two
			// caption-and-value pairs.
			var stlOcasion = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			stlOcasion.SetValue(Grid.ColumnProperty, 1);
			stlOcasion.SetValue(Grid.RowProperty, 1);
			var gridFrameOcasion = new Grid
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			gridFrameOcasion.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			gridFrameOcasion.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			// Row 0 of this grid is fixed at 24 units, so the pass row keeps its height even when
			// its labels are hidden. Row 1 is auto-height, so it collapses when the slot labels
			// are hidden.
			gridFrameOcasion.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24) });
			gridFrameOcasion.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var lblNumTarjeton = new Label
			{
				Text = "Tarjetón:",
				FontSize = 13,
				TextColor = ObtenerRecurso<Color>("FontColorLabelsLightGray"),
				HorizontalTextAlignment = TextAlignment.Start
			};
			lblNumTarjeton.SetValue(Grid.ColumnProperty, 0);
			lblNumTarjeton.SetValue(Grid.RowProperty, 0);
			// The caption and the value of each pair bind to the same flag, so they always appear
			// or hide together. The slot pair below follows the same pattern with BlnMostrarCajon.
			lblNumTarjeton.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarTarjeton"
			});
			gridFrameOcasion.Children.Add(lblNumTarjeton);
			var lblValNumTarjeton = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start
			};
			lblValNumTarjeton.SetValue(Grid.ColumnProperty, 1);
			lblValNumTarjeton.SetValue(Grid.RowProperty, 0);
			lblValNumTarjeton.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarTarjeton"
			});
			lblValNumTarjeton.SetBinding(Label.TextProperty, new Binding
			{
				Path = "NumTarjeton"
			});
			gridFrameOcasion.Children.Add(lblValNumTarjeton);
			var lblNumCajon = new Label
			{
				Text = "Cajón:",
				FontSize = 13,
				TextColor = ObtenerRecurso<Color>("FontColorLabelsLightGray"),
				HorizontalTextAlignment = TextAlignment.Start
			};
			lblNumCajon.SetValue(Grid.ColumnProperty, 0);
			lblNumCajon.SetValue(Grid.RowProperty, 1);
			lblNumCajon.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarCajon"
			});
			gridFrameOcasion.Children.Add(lblNumCajon);
			var lblValNumCajon = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start
			};
			lblValNumCajon.SetValue(Grid.ColumnProperty, 1);
			lblValNumCajon.SetValue(Grid.RowProperty, 1);
			lblValNumCajon.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarCajon"
			});
			lblValNumCajon.SetBinding(Label.TextProperty, new Binding
			{
				Path = "NumCajon"
			});
			gridFrameOcasion.Children.Add(lblValNumCajon);
			stlOcasion.Children.Add(gridFrameOcasion);
			gridRow1.Children.Add(stlOcasion);
			infoData.Children.Add(gridRow1);

			// The property line sits below the main grid inside the card. Its caption takes an
			// auto-width column and its value takes the remaining star width.
			var gridPropiedades = new Grid
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			gridPropiedades.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			gridPropiedades.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			gridPropiedades.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var lblPropiedades = new Label
			{
				Text = "Propiedad:",
				FontSize = 13,
				TextColor = ObtenerRecurso<Color>("FontColorLabelsLightGray"),
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			lblPropiedades.SetValue(Grid.ColumnProperty, 0);
			lblPropiedades.SetValue(Grid.RowProperty, 0);
			gridPropiedades.Children.Add(lblPropiedades);
			// Only the property value is bound. The "Propiedad:" caption has no visibility binding
			// and always shows.
			var lblPropiedadesInfo = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			lblPropiedadesInfo.SetValue(Grid.ColumnProperty, 1);
			lblPropiedadesInfo.SetValue(Grid.RowProperty, 0);
			lblPropiedadesInfo.SetBinding(Label.TextProperty, new Binding
			{
				Path = "Propiedades"
			});
			gridPropiedades.Children.Add(lblPropiedadesInfo);
			infoData.Children.Add(gridPropiedades);

			// The card's content is assembled here, and the card is then placed in row 0 of the
			// root grid. The separator was added earlier to row 1, so the two never overlap.
			frameInfo.Content = infoData;
			rootgrid.Children.Add(frameInfo);
			cell.View = rootgrid;
			return cell;
		}

		/// <summary>
		/// Looks up a resource by key, first in the page's own dictionary and then in the
		/// application's, and casts the value directly to T. If the value has a different type, the
		/// cast throws. If neither dictionary holds the key, it returns default(T): null for a
		/// Style and a zero-initialized struct for a Color.
		/// </summary>
		private T ObtenerRecurso<T>(string clave)
		{
			object valor;
			if (Resources != null && Resources.TryGetValue(clave, out valor))
				return (T)valor;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(clave, out valor))
				return (T)valor;
			return default(T);
		}
	}
}
