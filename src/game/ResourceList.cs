/*
 * Counts of resources keyed by sprite, with a fixed set of base sprites that constructors seed
 * with zero and that AddBaseResource fills by array position. The +, - and * operators build a new
 * list through Copy and leave their operands unchanged, while >= and <= compare counts key by key.
 * The indexer reads missing or null keys as 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace game
{
    [Serializable]
    public class ResourceList : SerializableDictionary<Sprite, int>
    {
        /// <summary>
        /// Built with the private constructor, so unlike the public ones it has no base sprites
        /// seeded.
        /// </summary>
        public static ResourceList EmptyResourceList = new ResourceList(0);

         public new int this[Sprite key]
        {
            get
            {
                // Unity's truth test also treats a destroyed sprite as missing.
                if (!key || !base.ContainsKey(key)) return 0;
                return base[key];
            }
            set { base[key] = value; }
        }
        private ResourceList(int length) : base(length)
        {
        }
        /// <summary>
        /// Five slots, all null until assigned elsewhere; AddBaseResource maps array position i to
        /// slot i.
        /// </summary>
        public static Sprite[] BaseResources = new Sprite[5];

        public ResourceList() : base(BaseResources.Length)
        {

        }

        public ResourceList(int[] res) : this()
        {
            foreach (var sprite in BaseResources)
            {
                base[sprite] = 0;
            }
            AddBaseResource(res);
        }

        public ResourceList(Sprite sprite, int count)
            : this()
        {

            foreach (var baseSprite in BaseResources)
            {
                base[baseSprite] = 0;
            }
            AddResource(sprite,count);
        }

        public void AddResourceList(ResourceList resourceList)
        {
            if(resourceList == null) return;
            foreach (var key in resourceList.Keys)
            {
                if ((ContainsKey(key)))
                {
                    base[key] = base[key] + resourceList[key];
                }
                else
                {
                    base[key] = resourceList[key];
                }
            }
        }

        public void AddBaseResource(int[] res)
        {
            // Extra entries in either array are ignored. For example, res {3, 0, 2} adds 3 to slot
            // 0 and 2 to slot 2 and leaves slot 1 untouched.
            var max = res.Length <= BaseResources.Length ? res.Length : BaseResources.Length;
            for (var i = 0; i < max; i++)
            {
                Sprite val = BaseResources[i];
                if (res[i] == 0) continue;

                if (ContainsKey(val))
                {
                    base[val] += res[i];
                }
                else
                {
                    base[val] = res[i];
                }
            }
        }

        /// <summary>
        /// Returns the first key, in Keys order, with a non-zero count (negatives included), or
        /// null when there is none.
        /// </summary>
        public Sprite GetFirstResource()
        {
            foreach (Sprite resource in Keys)
            {
                if(base[resource] != 0)
                    return resource;
            }
            return null;
        }

        public void RemResourceList(ResourceList resourceList)
        {
            foreach (var key in resourceList.Keys)
            {
                if ((ContainsKey(key)))
                {
                    base[key] = base[key] - resourceList[key];
                }
                else
                {
                    // A key missing here ends up with the negated count, so removing 4 gives -4.
                    base[key] = -resourceList[key];
                }
            }
        }

        public void AddResource(Sprite sprite, int count)
        {
            if ((ContainsKey(sprite)))
            {
                base[sprite] = base[sprite] + count;
            }
            else
            {
                base[sprite] = count;
            }
        }

        public ResourceList Copy()
        {
            // Starting from the int[] constructor seeds the base sprites, so the copy holds zero
            // entries for them even when the source lacks them.
            var result = new ResourceList(new int[0]);
            result.AddResourceList(this);
            return result;
        }

        public void RemoveNegativeValues()
        {
            // Keys are copied to a list first, so values can be written without enumerating the
            // live key collection.
            var keys = new List<Sprite>(Keys);
            foreach (var key in keys)
            {
                if (base[key] < 0)
                    base[key] = 0;
            }
        }
        public void RemovePositiveValues()
        {
            var keys = new List<Sprite>(Keys);
            foreach (var key in keys)
            {
                if (base[key] > 0)
                    base[key] = 0;
            }
        }

        public Boolean IsEmpty()
        {
            foreach (var sprite in Keys)
            {
                // Negative counts, and sprites whose texture is at most 1 pixel wide or high,
                // count as empty.
                if (IsNeedShow(sprite) && base[sprite] > 0)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Writes one line per entry: the sprite name, a space and the count.
        /// </summary>
        public override string ToString()
        {
            var s = new StringBuilder();
            foreach (var keyValuePair in this)
            {
                s.Append(keyValuePair.Key.name);
                s.Append(' ');
                s.Append(keyValuePair.Value);
                s.Append('\n');
            }
            return s.ToString();
        }

        public static bool IsNeedShow( Sprite _sprite)
        {
            return _sprite.texture.height > 1 && _sprite.texture.width > 1;
        }

        public static ResourceList operator +(ResourceList r1, ResourceList r2)
        {
            var result = r1.Copy();
            result.AddResourceList(r2);
            return result;
        }

        public static ResourceList operator -(ResourceList r1, ResourceList r2)
        {
            var result = r1.Copy();
            result.RemResourceList(r2);
            return result;
        }

        public static ResourceList operator *(ResourceList r1, ResourceList r2)
        {
            var result = r1.Copy();
            foreach (var key in r1.Keys)
            {
                if (r2.ContainsKey(key))
                {
                    // For example, r1 {a: 3, b: 2} times r2 {a: 4} gives {a: 12, b: 0}.
                    result[key] *= r2[key];
                }
                else
                {
                    result[key] = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses Unity's equality, so a null key matches an unassigned slot.
        /// </summary>
        public static Boolean isBase(Sprite key)
        {
            foreach (var sprite in BaseResources)
            {
                if(key == sprite)
                    return true;
            }
            return false;
        }

        public static bool operator >=(ResourceList r1, ResourceList r2)
        {
            // Only r2's keys are checked, and missing r1 keys are read as 0; r1 {a: 5} >= r2 {a:
            // 3, b: 0} is true.
            foreach (var key in r2.Keys)
            {
                int r1Count = r1.ContainsKey(key) ? r1[key] : 0;
                if (r1Count < r2[key])
                    return false;
            }
            return true;
        }


        public static bool operator <=(ResourceList r1, ResourceList r2)
        {
            return r2 >= r1;
        }
    }
}
