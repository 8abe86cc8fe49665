/*
 * Named-pipe addresses for the local touch service.
 */
namespace WelvoNia.EgalaxTouch
{
    public static class Constants
    {
        public static readonly string BASE_URI = "net.pipe://localhost/Pepperl+Fuchs/EGalaxTouchService";

        public static readonly string ENDPOINT_IEGALAXTOUCHSERVICE = "TouchService";
        /// <summary>
        /// Static fields initialize in textual order, so this line must stay below the two fields
        /// it joins.
        /// </summary>
        public static readonly string URI_IEGALAXTOUCHSERVICE = $"{BASE_URI}/{ENDPOINT_IEGALAXTOUCHSERVICE}";
    }
}
