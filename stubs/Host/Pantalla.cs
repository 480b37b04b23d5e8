// Stand-in for the phone's screen and the Android head's renderers: runs the app on the host's main
// thread, realizes the Shell's pages as a renderer would (creates the current page, sends appearing
// and disappearing, enables alerts) and reads one command a line, answering with what the phone shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using SkiaSharp;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace fenvimex.Host
{
    public sealed class Pantalla : IDisposable
    {
        public const string Ayuda =
            "Órdenes (una por línea):\n" +
            "  ver                         muestra la página\n" +
            "  tocar <texto|nombre|fila N> toca un botón, una fila, una pestaña o lo que responde al toque\n" +
            "                              (un número N: lo N-ésimo que se puede tocar)\n" +
            "  escribir <entrada> <texto>  escribe en una entrada (nombre, indicación o etiqueta; \"entre comillas\" si lleva espacios)\n" +
            "  elegir <selector> <opción>  elige una opción de un selector\n" +
            "  cambiar <interruptor>       cambia un interruptor, una casilla o una opción\n" +
            "  responder <botón>           responde la alerta pendiente\n" +
            "  escanear <archivo.png>      pone la imagen frente al escáner\n" +
            "  foto <archivo>              la cámara en pantalla toma esa imagen\n" +
            "  bajar                       desplaza la lista hasta el final\n" +
            "  refrescar                   jala la lista para refrescarla\n" +
            "  atras                       botón de regreso del teléfono\n" +
            "  reanudar                    la aplicación pasa a segundo plano y vuelve\n" +
            "  permitir                    el usuario concede los permisos en la configuración\n" +
            "  red                         el teléfono pierde la red, o la recupera\n" +
            "  salir                       termina";

        // Longer than the app's pauses that no async void method counts (the 200 ms before the manual
        // capture page), with room for a busy machine.
        static readonly TimeSpan Quieto = TimeSpan.FromMilliseconds(500);
        static readonly TimeSpan Limite = TimeSpan.FromSeconds(60);

        readonly MainThreadLoop hilo;
        readonly List<string> avisos = new List<string>();
        Page paginaVisible;
        readonly HashSet<Page> aparecidas = new HashSet<Page>();

        public Application App { get; private set; }
        public bool Terminada { get; private set; }

        /// <summary>
        /// Switches the app on: creates it on the main thread (the platform must be set up first, see
        /// HostPlatform.Init), shows its first page and waits until the app is idle.
        /// </summary>
        public Pantalla(Func<Application> crearApp)
        {
            HostPlatform.Notice += OnAviso;
            hilo = new MainThreadLoop();
            try
            {
                hilo.Invoke(() =>
                {
                    App = crearApp();
                    // No renderer exists here, so this handler and the next take the place of the
                    // platform's own appearing and disappearing bookkeeping. After each Shell
                    // navigation, Realizar is posted to the loop to create the current content and
                    // send the events, which on the phone the platform does itself.
                    App.PageAppearing += (s, p) => aparecidas.Add(p);
                    App.PageDisappearing += (s, p) => aparecidas.Remove(p);
                    if (App.MainPage is Shell shell)
                        shell.Navigated += (s, e) => hilo.Post(_ => Realizar(), null);
                    Realizar();
                    App.SendStart();
                    return true;
                });
            }
            catch
            {
                Dispose();
                throw;
            }
            Esperar();
        }

        /// <summary>
        /// The page on top of the screen.
        /// </summary>
        public Page CurrentPage => hilo.Invoke(PaginaVisible);

        /// <summary>
        /// Runs one command and returns what the phone shows afterwards: what happened outside the page
        /// (alerts, links, settings) and the page itself.
        /// </summary>
        public string Execute(string command)
        {
            string orden = (command ?? "").Trim();
            string verbo = orden.Split(' ')[0].ToLowerInvariant();
            string resto = orden.Substring(verbo.Length).Trim();
            string respuesta;
            try
            {
                respuesta = hilo.Invoke(() => Ejecutar(verbo, resto));
            }
            catch (Exception e)
            {
                respuesta = "Error: " + e.Message;
            }
            Esperar();
            var salida = new StringBuilder();
            lock (avisos)
            {
                foreach (string aviso in avisos)
                    salida.AppendLine("* " + aviso);
                avisos.Clear();
            }
            if (!string.IsNullOrEmpty(respuesta))
                salida.AppendLine(respuesta);
            if (!Terminada && verbo != "ayuda")
                salida.Append(hilo.Invoke(Mostrar));
            return salida.ToString().TrimEnd();
        }

        public void Dispose()
        {
            HostPlatform.Notice -= OnAviso;
            hilo.Dispose();
        }

        void OnAviso(object sender, string aviso)
        {
            lock (avisos)
                avisos.Add(aviso);
        }

        /// <summary>
        /// Waits until the app is idle, realizing the pages that navigation brought meanwhile.
        /// </summary>
        void Esperar()
        {
            for (int i = 0; i < 20; i++)
            {
                hilo.WaitIdle(() => HostPlatform.PendingAlert != null, Quieto, Limite);
                if (!hilo.Invoke(Realizar))
                    return;
            }
        }

        /// <summary>
        /// What a renderer does after each navigation: creates the Shell's current page, enables its
        /// alerts and sends disappearing to the page that left and appearing to the one on top. True
        /// when the page on top changed.
        /// </summary>
        bool Realizar()
        {
            if (App.MainPage is Shell shell)
            {
                // Page.DisplayAlert only sends its message once the page is platform enabled and
                // otherwise holds it back. No renderer sets the flag here, so it is set by hand,
                // letting alerts reach HostPlatform.
                shell.IsPlatformEnabled = true;
                if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController contenido)
                    contenido.GetOrCreateContent();
            }
            else if (App.MainPage != null)
            {
                App.MainPage.IsPlatformEnabled = true;
            }
            Page visible = PaginaVisible();
            // A page the Shell made appear that is no longer on screen (it navigated away while
            // appearing) gets its disappearing, so that it appears again when it comes back.
            foreach (Page fuera in aparecidas.Where(p => visible != null && p != visible && !(p is Shell)).ToList())
            {
                aparecidas.Remove(fuera);
                ((IPageController)fuera).SendDisappearing();
            }
            if (visible == paginaVisible)
                return false;
            if (paginaVisible != null)
                ((IPageController)paginaVisible).SendDisappearing();
            paginaVisible = visible;
            if (visible != null)
            {
                visible.IsPlatformEnabled = true;
                ((IPageController)visible).SendAppearing();
            }
            return true;
        }

        Page PaginaVisible()
        {
            if (App.MainPage == null)
                return null;
            var modales = App.MainPage.Navigation.ModalStack;
            if (modales.Count > 0)
                return modales[modales.Count - 1];
            return App.MainPage is Shell shell ? shell.CurrentPage : App.MainPage;
        }

        string Ejecutar(string verbo, string resto)
        {
            switch (verbo)
            {
                case "":
                case "ver":
                    return null;
                case "ayuda":
                    return Ayuda;
                case "tocar":
                    return Tocar(resto);
                case "escribir":
                    return Escribir(resto);
                case "elegir":
                    return Elegir(resto);
                case "cambiar":
                    return Cambiar(resto);
                case "responder":
                    return HostPlatform.AnswerAlert(resto) ? null : "No hay alerta pendiente con el botón " + resto;
                case "escanear":
                    if (!File.Exists(resto))
                        return "No existe " + resto;
                    DeviceState.ScannerPicture = Path.GetFullPath(resto);
                    return "El escáner ve " + resto;
                case "foto":
                    return File.Exists(resto) ? Foto(resto) : "No existe " + resto;
                case "bajar":
                    return Bajar();
                case "refrescar":
                    return Refrescar();
                case "atras":
                case "atrás":
                    return Atras();
                case "reanudar":
                    App.SendSleep();
                    App.SendResume();
                    return null;
                case "permitir":
                    HostPlatform.GrantPermissions();
                    return "Permisos concedidos";
                case "red":
                    DeviceState.NetworkAccess = DeviceState.NetworkAccess == NetworkAccess.Internet ? NetworkAccess.None : NetworkAccess.Internet;
                    return DeviceState.NetworkAccess == NetworkAccess.Internet ? "Con red" : "Sin red";
                case "salir":
                    Terminada = true;
                    App.SendSleep();
                    return "Adiós";
                default:
                    return "Orden desconocida: " + verbo + "\n" + Ayuda;
            }
        }

        string Tocar(string destino)
        {
            Elemento e = Buscar(Recorrer().Where(x => x.Tocar != null), destino);
            if (e == null)
                return "No hay nada que tocar con " + destino;
            if (e.Vista is VisualElement v && !v.IsEnabled)
                return destino + " está deshabilitado";
            e.Tocar();
            return null;
        }

        string Escribir(string resto)
        {
            var (destino, texto) = Partir(resto);
            Elemento e = Buscar(Recorrer().Where(x => x.Vista is InputView || x.Vista is DatePicker || x.Vista is TimePicker), destino);
            switch (e?.Vista)
            {
                case InputView entrada:
                    // The text arrives in one change of Text. No Focused, Unfocused or Completed
                    // event is sent, whereas typing on a phone focuses the entry and changes the
                    // text one key at a time.
                    HostPlatform.KeyboardVisible = true;
                    entrada.Text = texto;
                    return null;
                case DatePicker fecha:
                    // No date dialog opens: the date is parsed from the command with
                    // DateTime.Parse and the current culture, and a text it cannot parse throws,
                    // which Execute turns into an error line.
                    fecha.Date = DateTime.Parse(texto);
                    return null;
                case TimePicker hora:
                    hora.Time = TimeSpan.Parse(texto);
                    return null;
                default:
                    return "No hay entrada " + destino;
            }
        }

        string Elegir(string resto)
        {
            var (destino, opcion) = Partir(resto);
            if (!(Buscar(Recorrer().Where(x => x.Vista is Picker), destino)?.Vista is Picker selector))
                return "No hay selector " + destino;
            var opciones = Opciones(selector);
            int indice = opciones.FindIndex(o => string.Equals(o, opcion, StringComparison.OrdinalIgnoreCase));
            if (indice < 0)
                return "El selector no tiene " + opcion;
            // The index is set directly, without the picker dialog a phone opens, so no Focused or
            // Unfocused event is raised.
            selector.SelectedIndex = indice;
            return null;
        }

        string Cambiar(string destino)
        {
            Elemento e = Buscar(Recorrer().Where(x => x.Vista is Switch || x.Vista is CheckBox || x.Vista is RadioButton || x.Vista is SfRadioButton), destino);
            switch (e?.Vista)
            {
                case Switch interruptor:
                    interruptor.IsToggled = !interruptor.IsToggled;
                    return null;
                case CheckBox casilla:
                    casilla.IsChecked = !casilla.IsChecked;
                    return null;
                case RadioButton opcion:
                    opcion.IsChecked = true;
                    return null;
                case SfRadioButton opcion:
                    opcion.IsChecked = true;
                    return null;
                default:
                    return "No hay interruptor " + destino;
            }
        }

        string Foto(string archivo)
        {
            DeviceState.CameraPicture = Path.GetFullPath(archivo);
            if (!(Recorrer().FirstOrDefault(x => x.Vista is CameraView)?.Vista is CameraView camara))
                return "No hay cámara en la pantalla; la cámara ve " + archivo;
            camara.Shutter();
            return null;
        }

        string Bajar()
        {
            if (!(Recorrer().FirstOrDefault(x => x.Vista is ListView)?.Vista is ListView lista))
                return "No hay lista";
            // ItemAppearing is raised for every row at once, in order, while a scrolling ListView
            // raises it only for the rows that come into view.
            foreach (Cell celda in Celdas(lista))
                lista.SendCellAppearing(celda);
            return null;
        }

        string Refrescar()
        {
            if (!(Recorrer().FirstOrDefault(x => x.Vista is ListView)?.Vista is ListView lista) || !lista.IsPullToRefreshEnabled)
                return "No hay lista que refrescar";
            lista.SendRefreshing();
            return null;
        }

        string Atras()
        {
            var ventana = Recorrer().Select(x => x.Vista).OfType<SfPopupLayout>().FirstOrDefault(p => p.IsOpen);
            if (ventana != null)
            {
                ventana.IsOpen = false;
                return null;
            }
            // Where SendBackButtonPressed gives false, an Android activity would go on to its own
            // back handling and usually leave the app. Here the app stays on its page and only
            // this message is returned.
            return App.MainPage.SendBackButtonPressed() ? null : "La aplicación no tiene a dónde regresar";
        }

        /// <summary>
        /// Splits "target text": the target is the part before " = ", or the first word, or the first
        /// "quoted words".
        /// </summary>
        static (string destino, string valor) Partir(string resto)
        {
            int igual = resto.IndexOf(" = ", StringComparison.Ordinal);
            if (igual >= 0)
                return (resto.Substring(0, igual).Trim(), resto.Substring(igual + 3).Trim());
            if (resto.StartsWith("\""))
            {
                int cierre = resto.IndexOf('"', 1);
                if (cierre > 0)
                    return (resto.Substring(1, cierre - 1), resto.Substring(cierre + 1).Trim());
            }
            int espacio = resto.IndexOf(' ');
            return espacio < 0 ? (resto, "") : (resto.Substring(0, espacio), resto.Substring(espacio + 1).Trim());
        }

        /// <summary>
        /// By x:Name, then by its texts (whole, ignoring case), then by part of a text, or by its number
        /// among the candidates (1 is the first).
        /// </summary>
        static Elemento Buscar(IEnumerable<Elemento> candidatos, string destino)
        {
            var lista = candidatos.ToList();
            destino = destino.Trim().Trim('"');
            if (destino.Length == 0)
                return null;
            return lista.FirstOrDefault(e => e.Nombre == destino)
                ?? lista.FirstOrDefault(e => e.Textos.Any(t => string.Equals(t.Trim(), destino, StringComparison.OrdinalIgnoreCase)))
                ?? lista.FirstOrDefault(e => e.Textos.Any(t => t.IndexOf(destino, StringComparison.OrdinalIgnoreCase) >= 0))
                ?? (int.TryParse(destino, out int n) && n >= 1 && n <= lista.Count ? lista[n - 1] : null);
        }

        /// <summary>
        /// Something the page shows: its line on the screen, the names and texts it answers to and, when
        /// it can be tapped, what a tap does.
        /// </summary>
        class Elemento
        {
            public object Vista;
            public string Linea;
            public string Nombre;
            public List<string> Textos = new List<string>();
            public Action Tocar;
        }

        string Mostrar()
        {
            Page pagina = PaginaVisible();
            if (pagina == null)
                return "(pantalla en blanco)";
            var salida = new StringBuilder();
            salida.AppendLine("== " + (string.IsNullOrEmpty(pagina.Title) ? pagina.GetType().Name : pagina.Title + " (" + pagina.GetType().Name + ")") + " ==");
            foreach (Elemento e in Recorrer().Where(x => x.Linea != null))
                salida.AppendLine("  " + e.Linea + (e.Nombre != null ? "  #" + e.Nombre : ""));
            HostAlert alerta = HostPlatform.PendingAlert;
            if (alerta != null)
                salida.AppendLine("Alerta: " + alerta);
            return salida.ToString().TrimEnd();
        }

        /// <summary>
        /// The visible elements of the page on top, in screen order: its toolbar, its content (an open
        /// pop-up after what it covers) and the tab bar.
        /// </summary>
        List<Elemento> Recorrer()
        {
            var elementos = new List<Elemento>();
            Page pagina = PaginaVisible();
            if (pagina == null)
                return elementos;
            var nombres = Nombres(pagina);
            foreach (ToolbarItem boton in pagina.ToolbarItems)
                elementos.Add(new Elemento
                {
                    Vista = boton,
                    Linea = "[" + boton.Text + "]",
                    Textos = { boton.Text ?? "" },
                    Tocar = ((IMenuItemController)boton).Activate,
                });
            Visitar(pagina, nombres, elementos);
            if (App.MainPage is Shell shell && Shell.GetTabBarIsVisible(pagina) && shell.CurrentItem is TabBar barra)
            {
                foreach (ShellSection seccion in barra.Items)
                {
                    var s = seccion;
                    elementos.Add(new Elemento
                    {
                        Vista = s,
                        Linea = (s == barra.CurrentItem ? "<" : "(") + s.Title + (s == barra.CurrentItem ? ">" : ")"),
                        Textos = { s.Title ?? "" },
                        Tocar = () => barra.CurrentItem = s,
                    });
                }
            }
            return elementos;
        }

        /// <summary>
        /// Names given with x:Name: a XAML page keeps them in StyleId and in its fields, a page built in
        /// code in its fields.
        /// </summary>
        static Dictionary<object, string> Nombres(Page pagina)
        {
            var nombres = new Dictionary<object, string>();
            for (Type t = pagina.GetType(); t != null && t.Assembly != typeof(Page).Assembly; t = t.BaseType)
                foreach (FieldInfo campo in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(campo.FieldType) && campo.GetValue(pagina) is Element e && !nombres.ContainsKey(e))
                        nombres[e] = campo.Name;
            return nombres;
        }

        void Visitar(Element elemento, Dictionary<object, string> nombres, List<Elemento> elementos)
        {
            if (elemento is VisualElement ve && !ve.IsVisible)
                return;
            string nombre = !string.IsNullOrEmpty(elemento.StyleId) ? elemento.StyleId : nombres.TryGetValue(elemento, out string n) ? n : null;
            var e = new Elemento { Vista = elemento, Nombre = nombre };
            if (nombre != null)
                e.Textos.Add(nombre);
            int inicio = elementos.Count;
            switch (elemento)
            {
                case Label etiqueta:
                    string texto = etiqueta.FormattedText?.ToString() ?? etiqueta.Text;
                    if (!string.IsNullOrWhiteSpace(texto))
                    {
                        e.Linea = texto;
                        e.Textos.Add(texto);
                    }
                    break;
                case Button boton:
                    // A button that shows only an image is shown, and tapped, by its image.
                    string rotulo = string.IsNullOrEmpty(boton.Text) && boton.ImageSource != null ? "imagen " + Fuente(boton.ImageSource) : boton.Text;
                    e.Linea = "[" + rotulo + "]" + (boton.IsEnabled ? "" : " (deshabilitado)");
                    e.Textos.Add(rotulo ?? "");
                    e.Tocar = ((IButtonController)boton).SendClicked;
                    break;
                case ImageButton boton:
                    e.Linea = "[imagen " + Fuente(boton.Source) + "]";
                    e.Textos.Add("imagen " + Fuente(boton.Source));
                    e.Tocar = ((IButtonController)boton).SendClicked;
                    break;
                case Entry entrada:
                    e.Linea = "entrada: \"" + (entrada.IsPassword ? new string('•', entrada.Text?.Length ?? 0) : entrada.Text) + "\" (" + entrada.Placeholder + ")";
                    e.Textos.Add(entrada.Placeholder ?? "");
                    break;
                case Editor editor:
                    e.Linea = "texto: \"" + editor.Text + "\" (" + editor.Placeholder + ")";
                    e.Textos.Add(editor.Placeholder ?? "");
                    break;
                case Switch interruptor:
                    e.Linea = "interruptor: " + (interruptor.IsToggled ? "sí" : "no");
                    break;
                case CheckBox casilla:
                    e.Linea = "casilla: " + (casilla.IsChecked ? "sí" : "no");
                    break;
                case RadioButton opcion:
                    e.Linea = (opcion.IsChecked ? "(•) " : "( ) ") + opcion.Content;
                    e.Textos.Add(opcion.Content?.ToString() ?? "");
                    break;
                case SfRadioButton opcion:
                    e.Linea = (opcion.IsChecked == true ? "(•) " : "( ) ") + opcion.Text;
                    e.Textos.Add(opcion.Text ?? "");
                    break;
                case Picker selector:
                    e.Linea = "selector " + selector.Title + ": " + (selector.SelectedIndex >= 0 ? Opciones(selector)[selector.SelectedIndex] : "(ninguno)") +
                        "  [" + string.Join(" | ", Opciones(selector)) + "]";
                    e.Textos.Add(selector.Title ?? "");
                    break;
                case DatePicker fecha:
                    e.Linea = "fecha: " + fecha.Date.ToString("yyyy-MM-dd");
                    break;
                case TimePicker hora:
                    e.Linea = "hora: " + hora.Time.ToString(@"hh\:mm");
                    break;
                case Image imagen when imagen.Source is StreamImageSource foto:
                    e.Linea = "(foto " + Medidas(foto) + ")";
                    break;
                case ActivityIndicator indicador:
                    e.Linea = indicador.IsRunning ? "(cargando...)" : null;
                    break;
                case CameraView _:
                    e.Linea = "(cámara)";
                    break;
                case ZXingScannerView escaner:
                    e.Linea = escaner.IsScanning ? "(escáner buscando un código)" : "(escáner detenido)";
                    break;
            }
            // An input takes as its label the text shown just before it.
            if (elemento is InputView || elemento is Picker || elemento is Switch || elemento is CheckBox || elemento is DatePicker || elemento is TimePicker)
            {
                string etiquetaPrevia = elementos.LastOrDefault(x => x.Vista is Label)?.Linea;
                if (etiquetaPrevia != null)
                    e.Textos.Add(etiquetaPrevia);
            }
            elementos.Add(e);

            if (elemento is ListView lista)
            {
                VisitarFilas(lista, elementos);
                return;
            }
            foreach (Element hijo in ((IElementController)elemento).LogicalChildren.ToList())
                Visitar(hijo, nombres, elementos);
            if (elemento is SfPopupLayout ventana && ventana.IsOpen && ventana.PopupView.Content != null)
            {
                elementos.Add(new Elemento { Vista = ventana.PopupView, Linea = "-- ventana --" });
                Visitar(ventana.PopupView.Content, nombres, elementos);
                elementos.Add(new Elemento { Vista = ventana.PopupView, Linea = "-- fin de la ventana --" });
            }

            // A view that answers taps is tapped through any text it shows.
            var toque = (elemento as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (toque != null && e.Tocar == null)
            {
                var vista = (View)elemento;
                e.Tocar = () => toque.SendTapped(vista);
                e.Textos.AddRange(elementos.Skip(inicio + 1).SelectMany(x => x.Textos));
            }
        }

        void VisitarFilas(ListView lista, List<Elemento> elementos)
        {
            int numero = 0;
            foreach (Cell celda in Celdas(lista))
            {
                numero++;
                int indice = numero - 1;
                var c = celda;
                var fila = new Elemento { Vista = celda, Textos = { "fila " + numero } };
                var dentro = new List<Elemento>();
                if (celda is TextCell texto)
                    dentro.Add(new Elemento { Vista = texto, Linea = texto.Text + " " + texto.Detail, Textos = { texto.Text ?? "", texto.Detail ?? "" } });
                else if (celda is ViewCell vista && vista.View != null)
                    Visitar(vista.View, new Dictionary<object, string>(), dentro);
                fila.Linea = "fila " + numero + ": " + string.Join(" | ", dentro.Where(x => x.Linea != null && x.Tocar == null).Select(x => x.Linea));
                fila.Textos.AddRange(dentro.Where(x => x.Tocar == null).SelectMany(x => x.Textos));
                fila.Tocar = () => lista.NotifyRowTapped(indice, c);
                elementos.Add(fila);
                // The row's own buttons come after the row, each on its line.
                elementos.AddRange(dentro.Where(x => x.Tocar != null).Select(x => { x.Linea = "  " + x.Linea; return x; }));
            }
        }

        static IEnumerable<Cell> Celdas(ListView lista)
        {
            var plantillas = ((ITemplatedItemsView<Cell>)lista).TemplatedItems;
            for (int i = 0; i < plantillas.Count; i++)
                yield return plantillas[i];
        }

        /// <summary>
        /// The texts the picker shows (with an ItemsSource, Xamarin.Forms fills Items from its display binding).
        /// </summary>
        static List<string> Opciones(Picker selector) => selector.Items.ToList();

        /// <summary>
        /// Width x height in pixels of a picture the app shows from its bytes.
        /// </summary>
        static string Medidas(StreamImageSource foto)
        {
            using (Stream datos = foto.Stream?.Invoke(CancellationToken.None).Result)
            using (SKCodec codec = datos == null ? null : SKCodec.Create(datos))
                return codec == null ? "ilegible" : codec.Info.Width + "x" + codec.Info.Height;
        }

        static string Fuente(ImageSource fuente)
        {
            switch (fuente)
            {
                case FileImageSource archivo:
                    return archivo.File;
                case FontImageSource glifo:
                    return string.Join("", (glifo.Glyph ?? "").Select(c => "U+" + ((int)c).ToString("X4")));
                case StreamImageSource _:
                    return "foto";
                default:
                    return "";
            }
        }
    }
}
