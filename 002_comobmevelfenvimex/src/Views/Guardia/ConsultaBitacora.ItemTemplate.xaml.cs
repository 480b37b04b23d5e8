using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Views.Guardia
{
    public partial class ConsultaBitacora : ContentPage
    {
		/// <summary>
		/// Builds one list row in code: a ViewCell whose root grid has an auto-height content row
		/// (0) and a fixed 10-unit spacer row (1). Every binding with no Source resolves against
		/// the row's item, so the item must expose the property names used below; a missing name
		/// leaves that view at its default.
		/// </summary>
		private object LoadItemTemplate()
		{
			var cell = new ViewCell();
			var __rootgrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			__rootgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			__rootgrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			__rootgrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });

			// Three-unit rule drawn in the spacer row, which sets the gap between consecutive
			// rows.
			var __btSelect = new BoxView
			{
				BackgroundColor = ObtenerRecurso<Color>("LightThemeTextColor3"),
				HeightRequest = 3,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			__btSelect.SetValue(Grid.ColumnProperty, 0);
			__btSelect.SetValue(Grid.RowProperty, 1);
			__rootgrid.Children.Add(__btSelect);

			var __gridInfo = new Frame
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				CornerRadius = 5,
				Padding = new Thickness(10, 5, 0, 5),
				BackgroundColor = ObtenerRecurso<Color>("BackgroundColor"),
				HasShadow = true
			};
			__gridInfo.SetValue(Grid.ColumnProperty, 0);
			__gridInfo.SetValue(Grid.RowProperty, 0);

			var __infoData = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};

			// Row header grid: column 0 holds the visitor's name and type over the vehicle, column
			// 1 the access date and time over the permit and slot numbers, column 2 the open
			// button.
			var __gridRow1 = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
			__gridRow1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			__gridRow1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			// Fixed 35-unit third column holds the ">" button and the round access-mode badge,
			// which overlap in the same cell.
			__gridRow1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
			__gridRow1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			__gridRow1.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var __button1 = new Button
			{
				Text = ">",
				BackgroundColor = Color.Transparent,
				FontSize = 20,
				TextColor = ObtenerRecurso<Color>("LightThemeMainBarColor"),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, 0, 0, 0)
			};
			__button1.SetValue(Grid.ColumnProperty, 2);
			__button1.SetValue(Grid.RowProperty, 0);
			// Spanning both rows lets the button take the full height of the row header so the
			// whole right edge can be tapped.
			__button1.SetValue(Grid.RowSpanProperty, 2);
			// The command lives on the page's view model, not on the row item, so the binding
			// reaches out through the element named "PaginaBase". FindByName runs when the
			// template is built, so if that name is not yet registered the Source is null and the
			// binding falls back to the row item, where this path would not resolve.
			__button1.SetBinding(Button.CommandProperty, new Binding
			{
				Path = "BindingContext.RegistroSeleccionadoCommand",
				Source = this.FindByName<Element>("PaginaBase")
			});
			// The command receives the row item's ID, so the handler can tell which entry was
			// tapped without needing the selected item of the list.
			__button1.SetBinding(Button.CommandParameterProperty, new Binding
			{
				Path = "ID"
			});
			__gridRow1.Children.Add(__button1);

			// Added after the button and in the same cell, so it is drawn on top of the button's
			// upper part; taps there land on the badge, not the button.
			var __border1 = new SfBorder();
			__border1.SetValue(Grid.ColumnProperty, 2);
			__border1.SetValue(Grid.RowProperty, 0);
			__border1.SetValue(View.MarginProperty, new Thickness(0, 0, 0, 0));
			__border1.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(4, 4, 4, 4));
			__border1.SetValue(SfBorder.HasShadowProperty, true);
			__border1.SetValue(SfBorder.BorderColorProperty, Color.LightGray);
			__border1.SetValue(SfBorder.BorderWidthProperty, 1d);
			// A radius of 20 on a 20 by 20 box makes the border a circle around the mode image.
			__border1.SetValue(SfBorder.CornerRadiusProperty, new Thickness(20, 20, 20, 20));
			__border1.SetValue(VisualElement.HeightRequestProperty, 20.0);
			__border1.SetValue(VisualElement.WidthRequestProperty, 20.0);
			__border1.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
			__border1.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
			// Border and image take the same colour, so the badge reads as one solid dot behind
			// the icon.
			__border1.SetBinding(SfBorder.BackgroundColorProperty, new Binding
			{
				Path = "ColorLetraTipoModoAcceso"
			});
			var __image1 = new Image();
			__image1.SetBinding(VisualElement.BackgroundColorProperty, new Binding
			{
				Path = "ColorLetraTipoModoAcceso"
			});
			__image1.SetBinding(Image.SourceProperty, new Binding
			{
				Path = "ImgModoAcceso"
			});
			__border1.SetValue(ContentView.ContentProperty, __image1);
			__gridRow1.Children.Add(__border1);

			var __stkNombreVisitanteHora = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			__stkNombreVisitanteHora.SetValue(Grid.ColumnProperty, 0);
			__stkNombreVisitanteHora.SetValue(Grid.RowProperty, 0);
			var __lblNombreVisitante = new Label { FontSize = 13 };
			__lblNombreVisitante.SetBinding(Label.TextProperty, new Binding
			{
				Path = "NombreVisita"
			});
			__stkNombreVisitanteHora.Children.Add(__lblNombreVisitante);
			var __stlTipoVisitante = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill
			};
			var __lblTipoVisitante = new Label
			{
				FontSize = 13,
				FontAttributes = FontAttributes.Bold
			};
			__lblTipoVisitante.SetBinding(Label.TextProperty, new Binding
			{
				Path = "TipoVisitante"
			});
			// The colour path is spelled "ColorLetraTipoVistante"; the row item must expose that
			// exact name for the type label to be coloured.
			__lblTipoVisitante.SetBinding(Label.TextColorProperty, new Binding
			{
				Path = "ColorLetraTipoVistante"
			});
			__stlTipoVisitante.Children.Add(__lblTipoVisitante);
			var __lblTipoVisitanteSeparador = new Label { Text = "-" };
			__stlTipoVisitante.Children.Add(__lblTipoVisitanteSeparador);
			var __lblModoRegistro = new Label { FontSize = 13 };
			__lblModoRegistro.SetBinding(Label.TextProperty, new Binding
			{
				Path = "ModoRegistro"
			});
			__stlTipoVisitante.Children.Add(__lblModoRegistro);
			__stkNombreVisitanteHora.Children.Add(__stlTipoVisitante);
			// Fixed 110-unit accent bar under the visitor's type, independent of the text width.
			var __boxTipoVisitante = new BoxView
			{
				BackgroundColor = ObtenerRecurso<Color>("LightThemeMainBarColor"),
				WidthRequest = 110,
				HeightRequest = 3,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.Start
			};
			__stkNombreVisitanteHora.Children.Add(__boxTipoVisitante);
			__gridRow1.Children.Add(__stkNombreVisitanteHora);

			var __stkFechaAcceso = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			__stkFechaAcceso.SetValue(Grid.ColumnProperty, 1);
			__stkFechaAcceso.SetValue(Grid.RowProperty, 0);
			var __gridFechaAcceso = new Grid
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			__gridFechaAcceso.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			__gridFechaAcceso.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			__gridFechaAcceso.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var __lblUnlockTime = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			__lblUnlockTime.SetValue(Grid.ColumnProperty, 0);
			__lblUnlockTime.SetValue(Grid.RowProperty, 0);
			__lblUnlockTime.SetBinding(Label.TextProperty, new Binding
			{
				Path = "FechaAcceso"
			});
			__gridFechaAcceso.Children.Add(__lblUnlockTime);
			var __stlHoraAcceso = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(0),
				Spacing = 2,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			__stlHoraAcceso.SetValue(Grid.ColumnProperty, 0);
			__stlHoraAcceso.SetValue(Grid.RowProperty, 1);
			var __lblFechaAccesoHora = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Center
			};
			__lblFechaAccesoHora.SetBinding(Label.TextProperty, new Binding
			{
				Path = "HoraAcceso"
			});
			__stlHoraAcceso.Children.Add(__lblFechaAccesoHora);
			var __lblUnlockTimeSeparator = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start
			};
			// The time-zone text sits right after the time with 2 units of spacing.
			__lblUnlockTimeSeparator.SetBinding(Label.TextProperty, new Binding
			{
				Path = "UsoHorario"
			});
			__stlHoraAcceso.Children.Add(__lblUnlockTimeSeparator);
			__gridFechaAcceso.Children.Add(__stlHoraAcceso);
			__stkFechaAcceso.Children.Add(__gridFechaAcceso);
			__gridRow1.Children.Add(__stkFechaAcceso);

			var __stkVehiculo = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			__stkVehiculo.SetValue(Grid.ColumnProperty, 0);
			__stkVehiculo.SetValue(Grid.RowProperty, 1);
			var __gridVehiculo = new Grid
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			__gridVehiculo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			__gridVehiculo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			__gridVehiculo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var __stlPlaca = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				Padding = new Thickness(0)
			};
			__stlPlaca.SetValue(Grid.ColumnProperty, 0);
			__stlPlaca.SetValue(Grid.RowProperty, 0);
			var __stlPlacaInfo = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start
			};
			var __imgPlaca = new Image
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};
			__imgPlaca.SetBinding(Image.SourceProperty, new Binding
			{
				Path = "ImgTipoAcceso"
			});
			__stlPlacaInfo.Children.Add(__imgPlaca);
			var __lblPlaca = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			__lblPlaca.SetBinding(Label.TextProperty, new Binding
			{
				Path = "Placa"
			});
			// Only the plate text is hidden when BlnMostrarPlaca is false; the access-type image
			// beside it stays visible.
			__lblPlaca.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarPlaca"
			});
			__stlPlacaInfo.Children.Add(__lblPlaca);
			__stlPlaca.Children.Add(__stlPlacaInfo);

			var __stlMarcaColor = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start
			};
			var __stlMarca = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start
			};
			// Hiding this stack also hides the vertical bar, so no stray separator is left when
			// the make is not shown.
			__stlMarca.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarMarca"
			});
			var __lblMarca = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			__lblMarca.SetBinding(Label.TextProperty, new Binding
			{
				Path = "Marca"
			});
			__stlMarca.Children.Add(__lblMarca);
			var __boxMarca = new BoxView
			{
				Style = ObtenerRecurso<Style>("BoxViewGridVerticalBar"),
				WidthRequest = 1,
				HeightRequest = 20,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start
			};
			__stlMarca.Children.Add(__boxMarca);
			__stlMarcaColor.Children.Add(__stlMarca);
			var __stlUnidad = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Start
			};
			// Colour has no bar after it, since it is the last item on the line.
			__stlUnidad.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarColor"
			});
			var __lblUnidad = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			__lblUnidad.SetBinding(Label.TextProperty, new Binding
			{
				Path = "Color"
			});
			__stlUnidad.Children.Add(__lblUnidad);
			__stlMarcaColor.Children.Add(__stlUnidad);
			__stlPlaca.Children.Add(__stlMarcaColor);
			__gridVehiculo.Children.Add(__stlPlaca);
			__stkVehiculo.Children.Add(__gridVehiculo);
			__gridRow1.Children.Add(__stkVehiculo);

			var __stlOcasion = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			__stlOcasion.SetValue(Grid.ColumnProperty, 1);
			__stlOcasion.SetValue(Grid.RowProperty, 1);
			var __gridFrameOcasion = new Grid
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start
			};
			__gridFrameOcasion.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			__gridFrameOcasion.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			// The first row is fixed at 24 units, so the permit line keeps its height even when
			// hidden and the slot line does not move up.
			__gridFrameOcasion.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24) });
			__gridFrameOcasion.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var __lblNumTarjeton = new Label
			{
				Text = "Tarjetón:",
				FontSize = 13,
				TextColor = ObtenerRecurso<Color>("FontColorLabelsLightGray"),
				HorizontalTextAlignment = TextAlignment.Start
			};
			__lblNumTarjeton.SetValue(Grid.ColumnProperty, 0);
			__lblNumTarjeton.SetValue(Grid.RowProperty, 0);
			// Caption and value share one flag, so both disappear together.
			__lblNumTarjeton.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarTarjeton"
			});
			__gridFrameOcasion.Children.Add(__lblNumTarjeton);
			var __lblValNumTarjeton = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start
			};
			__lblValNumTarjeton.SetValue(Grid.ColumnProperty, 1);
			__lblValNumTarjeton.SetValue(Grid.RowProperty, 0);
			__lblValNumTarjeton.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarTarjeton"
			});
			__lblValNumTarjeton.SetBinding(Label.TextProperty, new Binding
			{
				Path = "NumTarjeton"
			});
			__gridFrameOcasion.Children.Add(__lblValNumTarjeton);
			var __lblNumCajon = new Label
			{
				Text = "Cajón:",
				FontSize = 13,
				TextColor = ObtenerRecurso<Color>("FontColorLabelsLightGray"),
				HorizontalTextAlignment = TextAlignment.Start
			};
			__lblNumCajon.SetValue(Grid.ColumnProperty, 0);
			__lblNumCajon.SetValue(Grid.RowProperty, 1);
			// Same pairing as the permit line, driven by BlnMostrarCajon.
			__lblNumCajon.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarCajon"
			});
			__gridFrameOcasion.Children.Add(__lblNumCajon);
			var __lblValNumCajon = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start
			};
			__lblValNumCajon.SetValue(Grid.ColumnProperty, 1);
			__lblValNumCajon.SetValue(Grid.RowProperty, 1);
			__lblValNumCajon.SetBinding(VisualElement.IsVisibleProperty, new Binding
			{
				Path = "BlnMostrarCajon"
			});
			__lblValNumCajon.SetBinding(Label.TextProperty, new Binding
			{
				Path = "NumCajon"
			});
			__gridFrameOcasion.Children.Add(__lblValNumCajon);
			__stlOcasion.Children.Add(__gridFrameOcasion);
			__gridRow1.Children.Add(__stlOcasion);
			__infoData.Children.Add(__gridRow1);

			var __gridPropiedades = new Grid
			{
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			__gridPropiedades.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			// Star column lets a long property description take the remaining width beside the
			// fixed caption.
			__gridPropiedades.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			__gridPropiedades.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var __lblPropiedades = new Label
			{
				Text = "Propiedad:",
				FontSize = 13,
				TextColor = ObtenerRecurso<Color>("FontColorLabelsLightGray"),
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			__lblPropiedades.SetValue(Grid.ColumnProperty, 0);
			__lblPropiedades.SetValue(Grid.RowProperty, 0);
			__gridPropiedades.Children.Add(__lblPropiedades);
			var __lblPropiedadesInfo = new Label
			{
				FontSize = 13,
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			__lblPropiedadesInfo.SetValue(Grid.ColumnProperty, 1);
			__lblPropiedadesInfo.SetValue(Grid.RowProperty, 0);
			__lblPropiedadesInfo.SetBinding(Label.TextProperty, new Binding
			{
				Path = "Propiedades"
			});
			__gridPropiedades.Children.Add(__lblPropiedadesInfo);
			__infoData.Children.Add(__gridPropiedades);

			// Frame content is set last, after every child is attached, and the finished grid
			// becomes the cell's only view.
			__gridInfo.Content = __infoData;
			__rootgrid.Children.Add(__gridInfo);
			cell.View = __rootgrid;
			return cell;
		}

		/// <summary>
		/// Looks up a resource first in the page's own dictionary, then in the application's, so a
		/// page-level entry with the same key wins. When neither has the key the result is
		/// default(T); for Color that is Color.Default, for Style it is null, so a misspelt key
		/// quietly leaves the platform's look in place instead of failing.
		/// </summary>
		private T ObtenerRecurso<T>(string clave)
		{
			object valor;
			// The cast throws InvalidCastException when the key exists but holds another type, for
			// example a Style stored under a name asked for as Color.
			if (Resources != null && Resources.TryGetValue(clave, out valor))
				return (T)valor;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(clave, out valor))
				return (T)valor;
			return default(T);
		}
	}
}
