// Replacement written for this project for the geocoding web service (GET .../maps/api/geocode/json) that
// the app's geocoder (028 GoogleGeocoder) and the places stand-in call: it listens on 127.0.0.1 (the
// network's proxy setting sends the service's host here) and answers from its own list of streets
// (streets.json beside it). An address is found when it names a street of the list, or when it is the
// start of a street's name as a person types it; "latlng" finds the nearest street within a kilometre.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace Geocoder
{
    public sealed class KnownStreet
    {
        public string Street { get; set; }

        public string Locality { get; set; }

        public string Zipcode { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public sealed class GeocoderService
    {
        private readonly List<KnownStreet> _streets;
        private readonly TcpListener _listener;

        private GeocoderService(List<KnownStreet> streets, int port)
        {
            _streets = streets;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>The address it listens at (http://127.0.0.1:port/).</summary>
        public Uri Address { get; private set; }

        /// <summary>Starts the service on the port (0: a free one) with the streets of the data file.</summary>
        public static GeocoderService Start(int port = 0, string dataFile = null)
        {
            dataFile = dataFile ?? Path.Combine(AppContext.BaseDirectory, "streets.json");
            var streets = JsonSerializer.Deserialize<List<KnownStreet>>(File.ReadAllText(dataFile));
            var service = new GeocoderService(streets, port);
            service._listener.Start();
            service.Address = new Uri($"http://127.0.0.1:{((IPEndPoint)service._listener.LocalEndpoint).Port}/");
            new Thread(service.Listen) { IsBackground = true, Name = "Geocoder" }.Start();
            return service;
        }

        private void Listen()
        {
            while (true)
            {
                var client = _listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Answer(client));
            }
        }

        private void Answer(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var requestLine = reader.ReadLine() ?? string.Empty;
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                var parts = requestLine.Split(' ');
                var target = parts.Length > 1 ? parts[1] : "/";
                var uri = new Uri(target.StartsWith("/") ? "http://localhost" + target : target);
                var status = 200;
                string body;
                if (uri.AbsolutePath.EndsWith("/geocode/json"))
                {
                    body = Geocode(Query(uri.Query)).ToJsonString();
                }
                else
                {
                    status = 404;
                    body = "{\"status\":\"NOT_FOUND\"}";
                }
                var bytes = Encoding.UTF8.GetBytes(body);
                var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} {(status == 200 ? "OK" : "Not Found")}\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private static Dictionary<string, string> Query(string query)
        {
            return query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2))
                .GroupBy(p => Uri.UnescapeDataString(p[0]))
                .ToDictionary(g => g.Key, g => Uri.UnescapeDataString((g.First().Length > 1 ? g.First()[1] : string.Empty).Replace('+', ' ')));
        }

        /// <summary>The service's answer for an address (address=...) or a position (latlng=lat,lng).</summary>
        public JsonObject Geocode(Dictionary<string, string> query)
        {
            var results = new JsonArray();
            if (query.TryGetValue("address", out var address))
            {
                var asked = Normalize(address);
                var number = Regex.Matches(address, @"\b\d{1,4}\b").Select(m => m.Value).FirstOrDefault();
                foreach (var street in _streets.Where(s => Found(asked, s)).OrderBy(s => s.Street))
                {
                    results.Add(Result(street, number));
                }
            }
            else if (query.TryGetValue("latlng", out var latlng))
            {
                var position = latlng.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                var nearest = _streets.OrderBy(s => Distance(s, position[0], position[1])).FirstOrDefault();
                if (nearest != null && Distance(nearest, position[0], position[1]) <= 1000)
                {
                    results.Add(Result(nearest, null));
                }
            }
            return new JsonObject
            {
                ["status"] = results.Count > 0 ? "OK" : "ZERO_RESULTS",
                ["results"] = results
            };
        }

        /// <summary>
        /// The address names the street (as "Calle de Alcala 120, 28009 Madrid" does), or is the start
        /// of its name or of a word of it, three letters or more (as a search box is typed).
        /// </summary>
        private static bool Found(string asked, KnownStreet street)
        {
            var name = Normalize(street.Street);
            if (asked.Contains(name))
            {
                return true;
            }
            return asked.Length >= 3 && (name.StartsWith(asked) || name.Contains(" " + asked));
        }

        private static JsonObject Result(KnownStreet street, string number)
        {
            var line = number == null ? street.Street : $"{street.Street} {number}";
            var components = new JsonArray();
            if (number != null)
            {
                components.Add(Component(number, number, "street_number"));
            }
            components.Add(Component(street.Street, street.Street, "route"));
            components.Add(Component(street.Locality, street.Locality, "locality", "political"));
            components.Add(Component(street.Zipcode, street.Zipcode, "postal_code"));
            components.Add(Component("España", "ES", "country", "political"));
            return new JsonObject
            {
                ["place_id"] = "street-" + Normalize(street.Street).Replace(' ', '-') + (number == null ? string.Empty : "-" + number),
                ["formatted_address"] = $"{line}, {street.Zipcode} {street.Locality}, España",
                ["types"] = new JsonArray(number == null ? "route" : "street_address"),
                ["geometry"] = new JsonObject
                {
                    ["location"] = new JsonObject { ["lat"] = street.Latitude, ["lng"] = street.Longitude },
                    // A numbered address of a listed street is answered as that building's position.
                    ["location_type"] = number == null ? "GEOMETRIC_CENTER" : "ROOFTOP"
                },
                ["address_components"] = components
            };
        }

        private static JsonObject Component(string longName, string shortName, params string[] types)
        {
            return new JsonObject
            {
                ["long_name"] = longName,
                ["short_name"] = shortName,
                ["types"] = new JsonArray(types.Select(t => (JsonNode)t).ToArray())
            };
        }

        /// <summary>Lower case, no accents, letters and digits between single spaces.</summary>
        private static string Normalize(string text)
        {
            var plain = new string((text ?? string.Empty).Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                .Select(c => char.IsLetterOrDigit(c) ? char.ToLowerInvariant(c) : ' ').ToArray());
            return Regex.Replace(plain, @"\s+", " ").Trim();
        }

        /// <summary>Metres between the street and a position.</summary>
        private static double Distance(KnownStreet street, double latitude, double longitude)
        {
            const double earthRadius = 6371009;
            double Radians(double degrees) => degrees * Math.PI / 180;
            var dLat = Radians(latitude - street.Latitude);
            var dLng = Radians(longitude - street.Longitude);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(Radians(street.Latitude)) * Math.Cos(Radians(latitude)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 2 * earthRadius * Math.Asin(Math.Sqrt(a));
        }
    }
}
