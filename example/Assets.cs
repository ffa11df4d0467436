// The start's asset loader: in Unity these are assets; here src/Data's JSON files, with blank
// placeholder sprites named as in the data.
using System.Collections.Generic;
using System.IO;
using Achievements;
using Money;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using PaymentEvents;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Reads the data folder's JSON into the game's asset types once, and keeps one sprite cache.
    /// The JSON converter reads through that cache too, so a sprite name used in any file resolves
    /// to the same Sprite object.
    /// </summary>
    public class Assets
    {
        public MoneyDenomination[] Denominations;
        public Event_Library EventLibrary;
        public GroceryLibrary GroceryLibrary;
        public PaymentEvent GroceryTemplate;
        public Achievement[] Achievements;
        private JArray products;
        /// <summary>
        /// Holds one Sprite per name, created the first time that name is asked for. The converter
        /// and Products both go through Sprite, so two files naming the same image share the
        /// object.
        /// </summary>
        private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        private readonly JsonSerializerSettings settings;

        private Assets()
        {
            // The converters are registered once and reused by every read in Load. Enums are read
            // from their names, and any Sprite-typed field is read from a name string.
            settings = new JsonSerializerSettings();
            settings.Converters.Add(new StringEnumConverter());
            settings.Converters.Add(new SpriteConverter(this));
        }

        public static Assets Load(string folder)
        {
            Assets assets = new Assets();
            // Each call reads the whole file and fails with the file-system exception if it is
            // missing, so a missing data file stops Load before the scene is built.
            assets.Denominations = assets.Read<MoneyDenomination[]>(folder, "denominations.json");
            foreach (MoneyDenomination denomination in assets.Denominations)
            {
                // Copies the data's Name into the engine object's name, so the two names match for
                // each denomination.
                denomination.name = denomination.Name;
            }
            assets.EventLibrary = ScriptableObject.CreateInstance<Event_Library>();
            // The library is created through CreateInstance and then filled in place from
            // events.json, rather than constructed by the serializer.
            JsonConvert.PopulateObject(File.ReadAllText(Path.Combine(folder, "events.json")), assets.EventLibrary, assets.settings);
            JObject groceries = JObject.Parse(File.ReadAllText(Path.Combine(folder, "groceries.json")));
            assets.GroceryLibrary = ScriptableObject.CreateInstance<GroceryLibrary>();
            // groceries.json carries two top-level keys, Items and Template. A missing key gives a
            // null token, and calling ToObject on it throws NullReferenceException.
            assets.GroceryLibrary.Items = groceries["Items"].ToObject<GroceryItem[]>(JsonSerializer.Create(assets.settings));
            assets.GroceryTemplate = groceries["Template"].ToObject<PaymentEvent>(JsonSerializer.Create(assets.settings));
            assets.Achievements = assets.Read<Achievement[]>(folder, "achievements.json");
            // Products are kept as raw JSON here. They are turned into objects later by Products,
            // once a MoneyManager exists to parse their payments.
            assets.products = JArray.Parse(File.ReadAllText(Path.Combine(folder, "products.json")));
            return assets;
        }

        /// <summary>
        /// The products' payments are read back through the game's own MoneyManager.FromJson.
        /// </summary>
        public ProductList Products(MoneyManager moneyManager)
        {
            // Each payment object is turned back into text and handed to FromJson. Image goes
            // through Sprite, so a null or missing image gives a null sprite. Each call builds a
            // new ProductList.
            List<Product> list = new List<Product>();
            foreach (JToken token in products)
            {
                List<MoneyBreakdown> payments = new List<MoneyBreakdown>();
                foreach (JToken payment in token["ChangeMinigameMoneyBreakdown"])
                {
                    payments.Add(moneyManager.FromJson(payment.ToString()));
                }
                list.Add(new Product
                {
                    Title = (string)token["Title"],
                    Image = Sprite((string)token["Image"]),
                    Cost = (float)token["Cost"],
                    ChangeMinigameMoneyBreakdown = payments.ToArray()
                });
            }
            ProductList productList = ScriptableObject.CreateInstance<ProductList>();
            productList.Products = list.ToArray();
            return productList;
        }

        public Sprite Sprite(string name)
        {
            // A null name, such as a JSON null or an absent Image key, gives no sprite rather than
            // a cached entry under null.
            if (name == null)
            {
                return null;
            }
            if (!sprites.TryGetValue(name, out Sprite sprite))
            {
                sprite = new Sprite { name = name };
                sprites[name] = sprite;
            }
            return sprite;
        }

        private T Read<T>(string folder, string file)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(folder, file)), settings);
        }

        private class SpriteConverter : JsonConverter<Sprite>
        {
            private readonly Assets assets;

            public SpriteConverter(Assets assets)
            {
                this.assets = assets;
            }

            public override Sprite ReadJson(JsonReader reader, System.Type objectType, Sprite existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                // A JSON string's reader value is that string and a JSON null gives null. A token
                // of another kind, such as a number, fails the string cast.
                return assets.Sprite((string)reader.Value);
            }

            public override void WriteJson(JsonWriter writer, Sprite value, JsonSerializer serializer)
            {
                // Writes only the name, so reading the value back yields the cached sprite of that
                // name.
                writer.WriteValue(value == null ? null : value.name);
            }
        }
    }
}
