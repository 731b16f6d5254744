/*
 * Holds every table of static game data and the lookup indexes built over them. LoadDataFromScene
 * appends parameter sets found on scene holders. UpdateDataFormat must run after loading, because
 * it links ComplexitySets to those sets by name. It also builds the item, meta object, assistant
 * and carousel dictionaries that GetItemData, GetMetaObjectData, GetAssistantAction and
 * GetCarouselItem read. Texts and dialogs are instead indexed lazily on first request, with keys
 * lowercased so lookups ignore case.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Unity.Components.Logs;
using Unity.Components.Scene;

namespace App.Data
{
    public class StaticData
    {
        /// <summary>
        /// A text row; nested so it does not clash with UnityEngine.UI.Text.
        /// </summary>
        public class Text
        {
            public string Key;
            public string Value;
        }

        public List<Text> Texts = new List<Text>();
        public Config Config;
        public Settings Settings = new Settings();
        public List<MetaObjectPoolItem> MetaObjectsRollPool = new List<MetaObjectPoolItem>();
        public List<ItemData> Items = new List<ItemData>();
        public List<AssistantAction> Assistant = new List<AssistantAction>();
        public List<CarouselItem> Carousel = new List<CarouselItem>();
        public List<Dialog> Dialogs = new List<Dialog>();
        public List<ScoreItem> RacingScores = new List<ScoreItem>();
        public List<ComplexitySet> ComplexitySets = new List<ComplexitySet>();
        public List<MetaObjectData> MetaObjects = new List<MetaObjectData>();
        public List<RacingGenerationParams> RacingParams = new List<RacingGenerationParams>();
        public List<TreeGenerationParams> TreeParams = new List<TreeGenerationParams>();
        public List<RacingObjectDistribution> RacingDistributions = new List<RacingObjectDistribution>();

        /// <summary>
        /// Set once the text indexes are built. The Texts list is not re-read afterwards, so texts
        /// added later are not indexed.
        /// </summary>
        bool _textsInited;
        Dictionary<string, string> _texts;
        Dictionary<MetaObjectType, MetaObjectData> _metaObjects;
        Dictionary<ItemType, ItemData> _items;
        Dictionary<AssistantEvent, AssistantAction> _assitantData;
        Dictionary<CarouselType, CarouselItem> _carouselItems;
        /// <summary>
        /// Maps a star digit to the text keys containing star&lt;digit&gt;_. The capacity of 5 is
        /// only an initial size.
        /// </summary>
        Dictionary<int, List<string>> _starsTexts = new Dictionary<int, List<string>>(5);
        Dictionary<string, Dialog> _dialogs;

        /// <summary>
        /// Matches 'star', one digit, then '_' anywhere in a key, so 'end_star3_a' gives 3. A key
        /// with two such parts is listed under both digits.
        /// </summary>
        static Regex STAR_TEXT_PATTERN = new Regex(@"star(\d)_");

        public string GetRandomStarText(int starIndex)
        {
            TryInitTexts();
            List<string> keys;
            if (_starsTexts.TryGetValue(starIndex, out keys))
            {
                // Returns one of the text keys, not its text, and the caller can pass it to
                // TryGetText. An index with no keys gives an empty string.
                return keys.GetRandomItem();
            }

            return string.Empty;
        }

        public void UpdateDataFormat()
        {
            Dictionary<string, TreeGenerationParams> trees = new Dictionary<string, TreeGenerationParams>();
            Dictionary<string, RacingGenerationParams> racings = new Dictionary<string, RacingGenerationParams>();
            Dictionary<string, RacingObjectDistribution> distributions = new Dictionary<string, RacingObjectDistribution>();

            // Duplicate names are resolved last-wins, with a debug log for each replaced entry.
            foreach (var r in RacingParams)
            {
                if (racings.ContainsKey(r.Name))
                {
                    racings[r.Name] = r;
                    Log.Debug("static data: overwrtiting RacingParams {0}", r.Name);
                }
                else
                {
                    racings.Add(r.Name, r);
                }
            }

            foreach (var r in TreeParams)
            {
                if (trees.ContainsKey(r.Name))
                {
                    trees[r.Name] = r;
                    Log.Debug("static data: overwrtiting TreeParams {0}", r.Name);
                }
                else
                {
                    trees.Add(r.Name, r);
                }
            }

            foreach (var r in RacingDistributions)
            {
                if (distributions.ContainsKey(r.Name))
                {
                    distributions[r.Name] = r;
                    Log.Debug("static data: overwrtiting RacingDistributions {0}", r.Name);
                }
                else
                {
                    distributions.Add(r.Name, r);
                }

                // Fill runs on every distribution, including ones later replaced by a duplicate
                // name.
                r.Fill();
            }

            foreach (var r in ComplexitySets)
            {
                // TryGetValue sets the field to null when a name is missing, so an unresolved name
                // clears any earlier link. The distribution is looked up with RacingParamsName,
                // not a separate name.
                trees.TryGetValue(r.TreeParamsName, out r.TreeParams);
                racings.TryGetValue(r.RacingParamsName, out r.RacingParams);
                distributions.TryGetValue(r.RacingParamsName, out r.RacingObjectDistribution);
            }

            // Unlike the parameter sets, Dictionary.Add throws ArgumentException on a duplicate
            // type here and in the three loops below. Items must be indexed before meta objects,
            // because FillItems reads _items.
            _items = new Dictionary<ItemType, ItemData>();
            foreach (var it in this.Items)
            {
                _items.Add(it.Type, it);
            }

            _metaObjects = new Dictionary<MetaObjectType, MetaObjectData>();
            foreach (var m in this.MetaObjects)
            {
                _metaObjects.Add(m.Type, m);
                FillItems(m);
            }

            _assitantData = new Dictionary<AssistantEvent, AssistantAction>();
            foreach (var a in this.Assistant)
            {
                _assitantData.Add(a.Event, a);
            }

            _carouselItems = new Dictionary<CarouselType, CarouselItem>();
            foreach (var c in this.Carousel)
            {
                _carouselItems.Add(c.Type, c);
            }
        }

        public CarouselItem GetCarouselItem(CarouselType t)
        {
            CarouselItem c = null;
            _carouselItems.TryGetValue(t, out c);
            return c;
        }

        void FillItems(MetaObjectData m)
        {
            // Splits on commas and drops empty entries, so 'A,,B' gives two names. Enum.Parse
            // throws for a name that is neither an ItemType member nor a number. A numeric string
            // such as '99' parses to an undefined value, which IsDefined then filters out, just as
            // types with no item data are filtered out.
            var parts = m.ItemTypes.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            m.Items = new List<ItemData>();
            foreach (var item in parts)
            {
                var t = (ItemType)System.Enum.Parse(typeof(ItemType), item);
                ItemData d;
                if (System.Enum.IsDefined(typeof(ItemType), t) && _items.TryGetValue(t, out d))
                {
                    m.Items.Add(d);
                }
            }
        }

        public void LoadDataFromScene()
        {
            foreach (var r in Scene.FindAll<RacingGenerationParamsHolder>())
            {

                RacingParams.Add(r.Params);
            }

            foreach (var t in Scene.FindAll<TreeGenerationParamsHolder>())
            {
                TreeParams.Add(t.Params);
            }

            foreach (var r in Scene.FindAll<RacingObjectDistributionHolder>())
            {
                RacingDistributions.Add(r.Params);
            }
        }

        public ItemData GetItemData(ItemType t)
        {
            ItemData d;
            _items.TryGetValue(t, out d);
            return d;
        }

        public MetaObjectData GetMetaObjectData(MetaObjectType t)
        {
            MetaObjectData d;
            _metaObjects.TryGetValue(t, out d);
            return d;
        }

        public ComplexitySet GetSet(Complexity c)
        {
            // Linear scan that returns the first set with that complexity, or null when none
            // matches.
            foreach (var s in ComplexitySets)
            {
                if (s.Complexity == c)
                {
                    return s;
                }
            }
            return null;
        }


        void TryInitTexts()
        {
            if (!_textsInited)
            {
                // The flag is set before the loop, so a failure part-way leaves the indexes partly
                // built, and they are not rebuilt.
                _textsInited = true;
                _texts = new Dictionary<string, string>();

                foreach (var t in Texts)
                {
                    var key = t.Key.ToLowerInvariant();
                    // When keys differ only in case, the first one in Texts wins and later ones
                    // are ignored, including for star lists.
                    if (!_texts.ContainsKey(key))
                    {
                        _texts.Add(key, t.Value);

                        foreach (Match match in STAR_TEXT_PATTERN.Matches(key))
                        {
                            if (match.Groups.Count > 1)
                            {
                                var starNumber = int.Parse(match.Groups[1].Value);
                                if (!_starsTexts.ContainsKey(starNumber))
                                {
                                    _starsTexts.Add(starNumber, new List<string>());
                                }
                                _starsTexts[starNumber].Add(key);
                            }
                        }
                    }
                }
            }
        }

        public bool TryGetText(string key, out string value)
        {
            TryInitTexts();

            // When the key is missing, TryGetValue overwrites this empty string with null.
            value = string.Empty;

            if (Texts == null)
            {
                return false;
            }

            // Lowercased to match the keys built in TryInitTexts, which makes lookups
            // case-insensitive.
            var k = key.ToLowerInvariant();

            var found = _texts.TryGetValue(k, out value);

            if (!found)
            {
                Log.Warning("text '{0}' not found", k);
            }
            return found;
        }

        public bool TryGetDialog(string id, out Dialog dialog)
        {
            // Built on the first call from the Dialogs list. The first dialog with a given id
            // (case-insensitive) wins, and later changes to the list are not seen.
            if (_dialogs == null)
            {
                _dialogs = new Dictionary<string, Dialog>();

                foreach (var d in Dialogs)
                {
                    var key = d.Id.ToLowerInvariant();
                    if (!_dialogs.ContainsKey(key))
                    {
                        _dialogs.Add(key, d);
                    }
                }
            }

            return _dialogs.TryGetValue(id.ToLowerInvariant(), out dialog);
        }

        /// <summary>
        /// Returns null for an event with no configured action. Like the other typed lookups, it
        /// needs UpdateDataFormat to have run first.
        /// </summary>
        public AssistantAction GetAssistantAction(AssistantEvent ev)
        {
            AssistantAction a;
            if (_assitantData.TryGetValue(ev, out a))
            {
                return a;
            }
            return null;
        }
    }
}
