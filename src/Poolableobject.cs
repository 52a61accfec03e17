/*
 * Forwards pool enter and exit calls to the other IPoolable components registered on this object.
 * AddComponents appends matching components, excluding this one, to PoolableComponents, and Awake
 * copies that list into the array the forwarding loops use. Components registered after Awake get
 * no calls until FillIPoolableArray runs again. IsReady counts the object as free while its
 * GameObject is inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolableObject : MonoBehaviour, IPoolable
{
    protected IPoolable[] poolableComponents;
    [HideInInspector]
    public List<Component> PoolableComponents = new List<Component>();
    [ShowInDebug]
    public int ID = -1;
    #region Event Functions

    public void Awake()
    {
        FillIPoolableArray();
    }

    #endregion
    #region Public Methods

    public void OnPoolEnter()
    {
        for (int i = 0; i < poolableComponents.Length; i++)
        {
            poolableComponents[i].OnPoolEnter();
        }
    }

    public void OnPoolExit()
    {
        for (int i = 0; i < poolableComponents.Length; i++)
        {
            poolableComponents[i].OnPoolExit();
        }
    }


    /// <summary>
    /// Adds the components.
    /// </summary>
    /// <param name="components">Components.</param>
    protected void AddComponents(Component[] components)
    {

        for (int i = 0; i < components.Length; i++)
        {
            var child = components[i];
            if (child is IPoolable && child != (IPoolable)this)
            {
                PoolableComponents.Add(child);
            }
        }
    }

    protected void FillIPoolableArray()
    {
        poolableComponents = new IPoolable[PoolableComponents.Count];
        for (int i = 0; i < PoolableComponents.Count; i++)
        {
            poolableComponents[i] = PoolableComponents[i] as IPoolable;
        }
    }
    #endregion

    public bool IsReady()
    {
        return !gameObject.activeSelf;
    }
}
