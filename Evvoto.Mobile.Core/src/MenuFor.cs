/*
 * Menu file names, each a JSON file named after its field.
 */
namespace Evvoto.Mobile.Core
{
    public static class MenuFor
    {
        public static string AlviNex = "AlviNex.json";

        public static string DORBENOR = "DORBENOR.json";
    }
}
