/*
 * Base for profile data blocks whose setters report real value changes through a callback.
 * Instantiate sets that callback and must be called before any value changes.
 */
using System;
using UnityEngine;

namespace Profile
{
    public abstract class DataContainer
    {
        public DataContainer Instantiate(Action dirtyCallback)
        {
            DirtyCallBack = dirtyCallback;
            return this;
        }

        protected void CheckNewValue<T>(ref T oldValue, T newValue) where T : IComparable
        {
            if (!oldValue.Equals(newValue)) 
                DirtyCallBack();
            oldValue = newValue;
        }

        private Action DirtyCallBack;
    }
}
