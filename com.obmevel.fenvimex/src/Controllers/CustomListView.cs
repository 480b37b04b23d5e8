/*
 * A ListView whose parameterless constructor picks its cell caching strategy by runtime platform,
 * while the other passes a caller's choice through.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Controllers
{
    public class CustomListView : ListView
    {
        public CustomListView() : base(GetCachingStrategy()) { }

        public CustomListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy) { }

        /// <summary>
        /// Static because it runs as the base constructor argument, before the instance exists.
        /// </summary>
        private static ListViewCachingStrategy GetCachingStrategy()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return ListViewCachingStrategy.RetainElement;
            }

            return ListViewCachingStrategy.RecycleElement;
        }
    }
}
