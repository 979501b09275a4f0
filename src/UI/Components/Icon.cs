/*
 * A non-pickable element whose image comes only from USS; Bar drives it through IconName, and
 * VictoryScreen uses the string constructor.
 */
using UnityEngine.UIElements;

namespace UI.Components
{
    // Renders a named icon: the icon-name attribute becomes an icon--<name> USS class
    // that supplies the actual image.
    [UxmlElement]
    public partial class Icon : VisualElement
    {
        private string _iconName;

        [UxmlAttribute]
        public string IconName
        {
            get => _iconName;
            set
            {
                // Only one icon--<name> class is kept: switching "gear" to "trophy" leaves
                // icon--trophy, and null or empty clears it.
                if (!string.IsNullOrEmpty(_iconName))
                {
                    RemoveFromClassList($"icon--{_iconName}");
                }
                _iconName = value;
                if (!string.IsNullOrEmpty(value))
                {
                    AddToClassList($"icon--{value}");
                }
            }
        }

        public Icon()
        {
            AddToClassList("icon");
            pickingMode = PickingMode.Ignore;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the base class and picking mode are set
        /// before the name is applied.
        /// </summary>
        public Icon(string iconName) : this()
        {
            IconName = iconName;
        }
    }
}
