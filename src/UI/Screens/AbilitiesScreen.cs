/*
 * Builds an overlay screen that shows one ability and its paired gun on each tab. Each tab can
 * load an optional text resource that replaces its built-in title and descriptions. The
 * constructor runs LoadMarkdownOverrides first, so the tab buttons take their labels from the
 * already-overridden data. It then builds a title, one button per _tabs entry, a scrolling content
 * area and a back button, and selects tab 0. SelectTab rebuilds the content area from the chosen
 * entry, and the button array shares its indexes with _tabs. The back button only raises OnBack,
 * so what happens next is up to the listener.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Screens
{
    public class AbilitiesScreen : UIScreen
    {
        /// <summary>
        /// Mutable per-tab text. Fields start from the initializer below, and LoadMarkdownOverrides
        /// may overwrite them in place.
        /// </summary>
        private class AbilityTabData
        {
            public string AbilityTitle;
            public string AbilityDesc;
            public string GunTitle;
            public string GunDesc;
            /// <summary>
            /// Resources path of a TextAsset. When that asset exists, the last path segment in
            /// upper case becomes the tab title.
            /// </summary>
            public string TextResourcePath;
        }

        /// <summary>
        /// The order here fixes the tab order and the index each button passes to SelectTab. The
        /// initializer runs per screen instance, so overrides applied on one screen do not reach
        /// another.
        /// </summary>
        private readonly AbilityTabData[] _tabs =
        {
            new AbilityTabData
            {
                AbilityTitle = "BULLET TIME",
                AbilityDesc  = "Slows down time for a brief window, letting you react faster and place shots with precision. " +
                               "Hold to extend the effect; release to trigger cooldown.",
                GunTitle     = "PULSE RIFLE",
                TextResourcePath = "Ability Texts/Bullet time",
                GunDesc      = "Rapid-fire burst weapon with moderate spread. Excels at close-to-mid range — pairs with the " +
                               "time-slow to land all pellets on a single target.",
            },
            new AbilityTabData
            {
                AbilityTitle = "FORTIFY",
                AbilityDesc  = "Reduces incoming damage while boosting weapon output. " +
                               "Release the ability key to exit stance and begin cooldown.",
                GunTitle     = "HEAVY CANNON",
                TextResourcePath = "Ability Texts/Fortify",
                GunDesc      = "Single-shot high-damage rifle with strong knockback. " +
                               "Low fire rate rewards careful aim — fortress stance negates the recoil penalty.",
            },
            new AbilityTabData
            {
                AbilityTitle = "DASH",
                AbilityDesc  = "There will be Desc",
                GunTitle     = "Big Bang Bang",
                TextResourcePath = "Ability Texts/Dash",
                GunDesc      = "Get head eyes LOL",
            },
        };

        private ScrollView _content;
        /// <summary>
        /// Assigned once in the constructor, with one button per _tabs entry at the same index.
        /// </summary>
        private readonly Button[] _tabButtons;

        /// <summary>
        /// Raised only by the back button. The null-conditional call means a click with no
        /// subscriber does nothing.
        /// </summary>
        public event Action OnBack;

        public AbilitiesScreen() : base("abilities-screen")
        {
            // Must run before the tab loop, because button text is read from AbilityTitle and the
            // override can replace it.
            LoadMarkdownOverrides();
            AddToClassList("screen--overlay");

            VisualElement panel = new VisualElement();
            panel.AddToClassList("abilities-screen__panel");

            Label title = new Label("ABILITIES");
            title.AddToClassList("abilities-screen__title");
            panel.Add(title);

            VisualElement tabs = new VisualElement();
            tabs.AddToClassList("abilities-screen__tabs");
            _tabButtons = new Button[_tabs.Length];
            for (int i = 0; i < _tabs.Length; i++)
            {
                // Copy of the loop variable, so each click handler captures its own index instead
                // of the shared loop counter.
                int idx = i;
                Button tab = new Button(() => SelectTab(idx)) { text = _tabs[i].AbilityTitle };
                tab.AddToClassList("abilities-screen__tab");
                tabs.Add(tab);
                _tabButtons[i] = tab;
            }
            panel.Add(tabs);

            _content = new ScrollView(ScrollViewMode.Vertical);
            _content.AddToClassList("abilities-screen__content");
            panel.Add(_content);

            Button backButton = new Button(() => OnBack?.Invoke()) { text = "BACK" };
            backButton.AddToClassList("menu-button");
            backButton.AddToClassList("menu-button--primary");
            backButton.style.alignSelf = Align.Center;
            backButton.style.marginTop = 20;
            panel.Add(backButton);

            Add(panel);
            // Fills the content area for the first tab; without this call the screen opens with an
            // empty scroll view.
            SelectTab(0);
        }

        /// <summary>
        /// Marks only the button at index as active, then rebuilds the content as two sections from
        /// that tab. index must lie within _tabs, since nothing here checks the bounds.
        /// </summary>
        private void SelectTab(int index)
        {
            for (int i = 0; i < _tabButtons.Length; i++)
            {
                if (i == index)
                {
                    _tabButtons[i].AddToClassList("abilities-screen__tab--active");
                }
                else
                {
                    _tabButtons[i].RemoveFromClassList("abilities-screen__tab--active");
                }
            }

            // Clearing first makes a tab switch replace the old sections instead of appending to
            // them.
            _content.Clear();
            AbilityTabData tab = _tabs[index];
            _content.Add(MakeSection("ABILITY", tab.AbilityTitle, tab.AbilityDesc));
            _content.Add(MakeSection("GUN",     tab.GunTitle,     tab.GunDesc));
        }

        /// <summary>
        /// Builds one section as three stacked labels (heading, name, description), each with its
        /// own style class.
        /// </summary>
        private static VisualElement MakeSection(string sectionLabel, string name, string description)
        {
            VisualElement section = new VisualElement();
            section.AddToClassList("abilities-screen__section");

            Label sectionLabelEl = new Label(sectionLabel);
            sectionLabelEl.AddToClassList("abilities-screen__section-label");
            section.Add(sectionLabelEl);

            Label nameLabel = new Label(name);
            nameLabel.AddToClassList("abilities-screen__name");
            section.Add(nameLabel);

            Label descLabel = new Label(description);
            descLabel.AddToClassList("abilities-screen__description");
            section.Add(descLabel);

            return section;
        }

        /// <summary>
        /// Tabs whose asset fails to load keep their built-in text. Tabs whose asset loads get a
        /// title taken from the path, and the markdown may then replace the descriptions and the
        /// gun title.
        /// </summary>
        private void LoadMarkdownOverrides()
        {
            foreach (AbilityTabData tab in _tabs)
            {
                TextAsset markdownFile = Resources.Load<TextAsset>(tab.TextResourcePath);
                if (markdownFile == null)
                {
                    continue;
                }

                tab.AbilityTitle = GetTitleFromResourcePath(tab.TextResourcePath);
                ApplyMarkdown(tab, markdownFile.text);
            }
        }

        /// <summary>
        /// Takes the text after the last slash. With no slash, LastIndexOf gives -1, so the start
        /// is 0 and the whole string is used. Example: "Ability Texts/Bullet time" becomes "BULLET
        /// TIME".
        /// </summary>
        private static string GetTitleFromResourcePath(string resourcePath)
        {
            int titleStart = resourcePath.LastIndexOf('/') + 1;
            return resourcePath.Substring(titleStart).ToUpperInvariant();
        }

        /// <summary>
        /// Splits the text into sections headed by lines starting with "##" and passes each heading
        /// and its body to CommitMarkdownSection. Lines before the first heading are ignored.
        /// </summary>
        private static void ApplyMarkdown(AbilityTabData tab, string markdown)
        {
            string[] lines = markdown.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            string currentSection = null;
            string currentBody = string.Empty;

            // Runs one step past the end and feeds in a synthetic "##" line, so the last section
            // is committed like the others.
            for (int i = 0; i <= lines.Length; i++)
            {
                string line = i < lines.Length ? lines[i] : "##";
                if (line.StartsWith("##", StringComparison.Ordinal))
                {
                    // On the first heading currentSection is still null, so this commit returns
                    // without changing anything.
                    CommitMarkdownSection(tab, currentSection, currentBody.Trim());
                    // TrimStart removes every leading '#', so "### Description" also yields
                    // "Description".
                    currentSection = line.TrimStart('#').Trim();
                    currentBody = string.Empty;
                    continue;
                }

                if (currentSection == null)
                {
                    continue;
                }

                // Body lines are trimmed and joined with newlines. A blank line before any text
                // adds nothing, while a blank line after text adds an empty line. Trailing blanks
                // are removed by the Trim at commit.
                if (currentBody.Length > 0)
                {
                    currentBody += "\n";
                }

                currentBody += line.Trim();
            }
        }

        /// <summary>
        /// A "Description" heading (any case) sets the ability text. A heading starting with
        /// "Armament mode:" sets the gun description, and also the gun title if a name follows the
        /// colon. Other headings, and sections with a blank body, are dropped.
        /// </summary>
        private static void CommitMarkdownSection(AbilityTabData tab, string section, string body)
        {
            if (string.IsNullOrWhiteSpace(section) || string.IsNullOrWhiteSpace(body))
            {
                return;
            }

            if (section.Equals("Description", StringComparison.OrdinalIgnoreCase))
            {
                tab.AbilityDesc = body;
                return;
            }

            const string armamentPrefix = "Armament mode:";
            if (!section.StartsWith(armamentPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Example: "Armament mode: Pulse Rifle" gives "Pulse Rifle", stored as "PULSE RIFLE".
            // A bare "Armament mode:" keeps the old title but still replaces the gun description.
            string gunName = section.Substring(armamentPrefix.Length).Trim();
            if (!string.IsNullOrWhiteSpace(gunName))
            {
                tab.GunTitle = gunName.ToUpperInvariant();
            }

            tab.GunDesc = body;
        }
    }
}
