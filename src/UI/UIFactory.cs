using System;
using UnityEngine.UIElements;

namespace UI
{
  public static class UIFactory
  {
    /// <summary>
    /// The click handler is a wrapper, so a null onClick yields a button that does nothing when
    /// clicked. A focused button takes keyboard focus each time its screen is shown.
    /// </summary>
    public static Button MenuButton(string text, bool isPrimary = false, Action onClick = null, bool focused = false)
    {
      var b = new Button(() => onClick?.Invoke()) { text = text };
      b.AddToClassList("menu-button");
      if (isPrimary) b.AddToClassList("menu-button--primary");
      if (focused) b.AddToClassList("menu-button--focused");
      return b;
    }
  }
}
