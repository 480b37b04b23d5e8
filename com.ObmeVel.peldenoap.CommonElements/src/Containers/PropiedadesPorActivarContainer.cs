/*
 * Pairs a numeric id and a text label with a checked flag. IDCasa starts at -1 instead of 0, so a
 * zero id can be told apart from one never set.
 */
namespace com.ObmeVel.peldenoap.CommonElements.Containers
{
    public class PropiedadesPorActivarContainer
    {
        public int IDCasa { get; set; }
        public string Casa { get; set; }
        public bool IsChecked { get; set; }

        public PropiedadesPorActivarContainer()
        {
            IDCasa = -1;
            Casa = null;
            IsChecked = false;
        }

    }
}
