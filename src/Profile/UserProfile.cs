/*
 * Keeps one data container per type, created on first request and wired so that any later value
 * change sets isDirty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Profile
{
    public class UserProfile
    {
        private Dictionary<Type, DataContainer> DataContainerDictionary = new Dictionary<Type, DataContainer>();
        private bool isDirty;

        public void Start()
        {
        }

        public T GetPropertyHolder<T>() where T : DataContainer, new()
        {
            var t = typeof(T);
            if (!DataContainerDictionary.ContainsKey(t))
            {
                DataContainerDictionary.Add(t, new T().Instantiate(() => { isDirty = true; }));
            }

            // Later calls for the same type return that same instance.
            return (T) DataContainerDictionary[t];
        }
    }
}
