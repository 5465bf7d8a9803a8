/*
 * Sends GET requests through one shared HttpClient. GetAsync appends an endpoint to
 * Global.APIActual and returns the raw body, and GetNovedades reads KonNovedad items from the web
 * site's JSON route.
 */
using System.Net.Http;
using System.Text.Json;

namespace evdeVo.Services
{
    public class ApiService
    {
        private readonly HttpClient _client = new();
        public async Task<string> GetAsync(string endpoint)
        {
            Uri uri = new Uri(Global.APIActual + endpoint);
            var response = await _client.GetAsync(uri);
            // The body is returned whatever the HTTP status code is.
            return await response.Content.ReadAsStringAsync();
        }
        public async Task<List<KonNovedad>> GetNovedades(string website)
        {
            Uri uri = new Uri(Global.WEBGarteNor + "wp-json/konocimiento/v1/novedades?website=" + website);
            var response = await _client.GetAsync(uri);
            var result = await response.Content.ReadAsStringAsync();
            // Default options match property names case-sensitively, so the JSON keys must be
            // exactly titulo, detalle and src.
            var novedades = JsonSerializer.Deserialize<List<KonNovedad>>(result);
            return novedades;
        }
    }
    public class KonNovedad
    {
        public string titulo { get; set; }
        public string detalle { get; set; }
        public string src { get; set; }
    }
}
