using System;
using UnityEngine.UIElements;

namespace UI
{
  public static class UIFactory
  {
    /// <summary>
    /// The click handler is a wrapper, so a null onClick yields a button that does nothing when
    /// clicked.
    /// </summary>
    public static Button MenuButton(string text, bool primary = false, Action onClick = null)
    {
      var b = new Button(() => onClick?.Invoke()) { text = text };
      b.AddToClassList("menu-button");
      if (primary) b.AddToClassList("menu-button--primary");
      return b;
    }
  }
}
