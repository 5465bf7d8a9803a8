/*
 * Holds the base addresses that URLs are built from. Pages and ApiService read the Actual
 * properties and WEBGarteNor. The private values only supply the starting values.
 */
namespace evdeVo.Services
{
    public class Global
    {
        static string SQLProduccion { get; set; } = "203.0.113.10";
        static string APIProduccion { get; set; } = "https://api.parcel-office.example/";
        static string WEBProduccion { get; set; } = "https://portal.courier-site.example/";
        static string SQLPruebas { get; set; } = "203.0.113.20";
        static string APIPruebas { get; set; } = "https://localhost:44332/";
        static string WEBPruebas { get; set; } = "https://localhost:44390/";

        /// <summary>
        /// SQLActual starts from the Pruebas value, while APIActual and WEBActual start from the
        /// Produccion values.
        /// </summary>
        public static string SQLActual { get; set; } = SQLPruebas;
        public static string APIActual { get; set; } = APIProduccion;
        public static string WEBActual { get; set; } = WEBProduccion;


        public static string WEBGarteNor { get; set; } = "https://www.courier-site.example/";
    }
}
