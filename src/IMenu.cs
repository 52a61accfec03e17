using UnityEngine;


/// <summary>
/// Interface imlemented by classes who wish to draw their own UI and won't use Unity's UI System.
/// Note that this should only be used for view classes, as it breaks the MVC (special separation case)
/// </summary>
public interface IMenu
{
    /// <summary>
    /// Method used to handle life cycle (between BeginMenu and EndMenu)
    /// </summary>
    /// <param name="layout">The current layout</param>
    /// <param name="self">The calling Menu class</param>
    void HandleMenu(MenuLayout layout, Menu self);
}
