/*
 * Keeps two lookups: a static table shared by all instances, filled once with stock brushes, pens
 * and fonts, and a per-instance table of caller values. Fetch chooses between them by the key's
 * top bit. Extract empties an instance slot to null and records the key in a list, and a later
 * Fetch of that key drops it from the list. Both instance collections are created on first use.
 */
namespace talvira
{
    using EvoPdf;
    using System;
    using System.Collections;
    using System.Drawing;

    internal class ResourceCache
    {
        private static Hashtable resources;
        private Hashtable entries;
        /// <summary>
        /// Only Extract adds keys here, and only Fetch and Clear remove them.
        /// </summary>
        private ArrayList extractedKeys;

        protected internal Hashtable Entries
        {
            get
            {
                if (this.entries == null)
                {
                    this.entries = new Hashtable();
                }
                return this.entries;
            }
        }

        private ArrayList ExtractedKeys
        {
            get
            {
                if (this.extractedKeys == null)
                {
                    this.extractedKeys = new ArrayList();
                }
                return this.extractedKeys;
            }
        }

        static ResourceCache()
        {
            int num = 0x12;
            resources = new Hashtable();
            // Each stock brush and pen is cloned so the table owns a separate object. If cloning
            // throws, a new object of the same color takes its place, so keys 0 through 8 are
            // always filled.
            try
            {
                resources.Add(0, Brushes.White.Clone() as Brush);
            }
            catch (Exception)
            {
                resources.Add(0, new SolidBrush(Color.White));
            }
            try
            {
                resources.Add(1, Brushes.LightGray.Clone() as Brush);
            }
            catch (Exception)
            {
                resources.Add(1, new SolidBrush(Color.LightGray));
            }
            try
            {
                resources.Add(2, Brushes.Gray.Clone() as Brush);
            }
            catch (Exception)
            {
                resources.Add(2, new SolidBrush(Color.Gray));
            }
            try
            {
                resources.Add(3, Brushes.DarkGray.Clone() as Brush);
            }
            catch (Exception)
            {
                resources.Add(3, new SolidBrush(Color.DarkGray));
            }
            try
            {
                resources.Add(4, Brushes.Black.Clone() as Brush);
            }
            catch (Exception)
            {
                resources.Add(4, new SolidBrush(Color.Black));
            }
            try
            {
                resources.Add(5, Brushes.Transparent.Clone() as Brush);
            }
            catch (Exception)
            {
                resources.Add(5, new SolidBrush(Color.Transparent));
            }
            try
            {
                resources.Add(6, Pens.White.Clone() as Pen);
            }
            catch (Exception)
            {
                resources.Add(6, new Pen(Color.White));
            }
            try
            {
                resources.Add(7, Pens.Black.Clone() as Pen);
            }
            catch (Exception)
            {
                resources.Add(7, new Pen(Color.Black));
            }
            try
            {
                resources.Add(8, Pens.Transparent.Clone() as Pen);
            }
            catch (Exception)
            {
                resources.Add(8, new Pen(Color.Transparent));
            }
            // Keys 10 through 17 each get their own clone of one font, so they start identical but
            // are separate objects.
            Font font = new Font("SansSerif", 10f, GraphicsUnit.Point);
            resources.Add(10, font.Clone() as Font);
            resources.Add(11, font.Clone() as Font);
            resources.Add(12, font.Clone() as Font);
            resources.Add(13, font.Clone() as Font);
            resources.Add(14, font.Clone() as Font);
            resources.Add(15, font.Clone() as Font);
            resources.Add(0x10, font.Clone() as Font);
            resources.Add(0x11, font.Clone() as Font);
            try
            {
                resources.Add(0x12, Brushes.White.Clone() as Brush);
            }
            catch (Exception)
            {
                resources.Add(0x12, new SolidBrush(Color.White));
            }
            try
            {
                resources.Add(0x13, Pens.Black.Clone() as Pen);
            }
            catch (Exception)
            {
                resources.Add(0x13, new Pen(Color.Black));
            }
        }

        public void Store(object value, int key)
        {
            int num = 4;
            // Null is refused, and a value already stored under the same key is replaced. Storing
            // does not take the key off the extracted list.
            if (value == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("Exception", num));
            }
            this.Entries[key] = value;
        }

        /// <summary>
        /// Add and ᜀ behave exactly as Store.
        /// </summary>
        public void Add(object value, int key) => this.Store(value, key);

        public void ᜀ(object value, int key) => this.Store(value, key);

        public object Get(int key) => this.Fetch(key);

        public object Remove(int key) => this.Extract(key);

        public Hashtable Items() => this.Entries;

        public object Fetch(int key)
        {
            // For example, unchecked((int)0x80000004) has its top bit set, so it is masked to 4
            // and returns the static black brush, whatever the instance table holds.
            if (this.IsStaticKey(key))
            {
                return this.GetStaticResource(key);
            }
            if (this.ExtractedKeys.Contains(key))
            {
                this.ExtractedKeys.Remove(key);
            }
            // Hashtable returns null for a missing key, so an unknown or extracted key yields null
            // rather than an exception.
            return this.Entries[key];
        }

        public object Extract(int key)
        {
            object obj2 = this.Entries[key];
            // The key stays in the table with a null value instead of being removed.
            this.Entries[key] = null;
            if (!this.ExtractedKeys.Contains(key))
            {
                this.ExtractedKeys.Add(key);
            }
            return obj2;
        }

        public void Clear()
        {
            if (this.entries != null)
            {
                this.entries.Clear();
            }
            if (this.extractedKeys != null)
            {
                this.extractedKeys.Clear();
            }
        }

        public bool ContainsResource(object value)
        {
            if (value == null)
            {
                throw new Exception(ViewerPreferences.DecryptString("Exception ", 14));
            }
            // Searches only the shared static table, never the instance entries.
            return resources.ContainsValue(value);
        }

        public object GetResource(ResourceKey key)
        {
            return resources[(int)key];
        }

        private bool IsStaticKey(int key)
        {
            // The int is widened to long with sign extension, so this test is true exactly for
            // negative keys.
            return (key & 0x80000000L) != 0L;
        }

        private object GetStaticResource(int key)
        {
            // Clears the sign bit, turning a flagged key back into the small index used by the
            // static constructor.
            key &= int.MaxValue;
            return resources[key];
        }
    }
}
