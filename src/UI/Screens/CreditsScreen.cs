/*
 * Builds an overlay listing third-party assets by category, where each entry is a clickable name
 * beside a plain-text source description. Rows and headings are appended to a vertical scroll view
 * as each call runs, so the call order below is the on-screen order. Clicking a name passes its
 * URL to Application.OpenURL, which hands it to the platform instead of showing it inside the
 * game. The back button sits outside the scroll view and only raises OnBack.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.UIElements;

namespace UI.Screens
{
    public class CreditsScreen : UIScreen
    {
        public event Action OnBack;

        public CreditsScreen() : base("credits-screen")
        {
            AddToClassList("screen--overlay");

            VisualElement panel = new VisualElement();
            panel.AddToClassList("credits-screen__panel");

            Label title = new Label("CREDITS");
            title.AddToClassList("credits-screen__title");
            panel.Add(title);

            ScrollView scroll = new ScrollView(ScrollViewMode.Vertical);
            scroll.AddToClassList("credits-screen__scroll");

            // Each heading is followed by the rows meant to sit under it. All of them are siblings
            // in the scroll view, so to move an entry to another group, move its call below that
            // group's heading.
            AddCategory(scroll, "3D ENVIRONMENTS");
            AddCreditRow(scroll, "Sci-Fi Styled Modular Pack",                    "modkit_dev",         "https://assetstore.unity.com/packages/3d/environments/sci-fi/sci-fi-styled-modular-pack-82913");
            AddCreditRow(scroll, "3D Free Modular Kit",                           "Northwind Assets (GreyFox)", "https://assetstore.unity.com/packages/3d/environments/3d-free-modular-kit-85732");
            AddCreditRow(scroll, "Low Poly Sci-Fi Laboratory 2 / Cosmic Retro",  "Voxel Harbor",       "https://assetstore.unity.com/packages/3d/environments/sci-fi/free-demo-low-poly-sci-fi-laboratory-2-cosmic-retro-378678");
            AddCreditRow(scroll, "Real Stars Skybox",                             "Sam Rivers",         "https://assetstore.unity.com/publishers/22933");
            AddCreditRow(scroll, "Star data — HYG Database",                      "Alex Morgan, Star Catalog Project (CC BY-SA 2.5)", "http://stardata.example/hyg");

            AddCategory(scroll, "CHARACTERS");
            AddCreditRow(scroll, "Adam Character Pack: Adam, Guard, Lu",          "Unity Technologies", "https://assetstore.unity.com/packages/3d/characters/adam-character-pack-adam-guard-lu-74842");

            AddCategory(scroll, "WEAPONS & PROPS");
            AddCreditRow(scroll, "Low Poly Pistol Weapon Pack 2",                 "IRON MESA",          "https://assetstore.unity.com/packages/3d/props/guns/low-poly-pistol-weapon-pack-2-304296");
            AddCreditRow(scroll, "Low Poly 3D Icons - Pack Lite",                 "Bright Pixel Studios", "https://assetstore.unity.com/packages/3d/props/low-poly-3d-icons-pack-lite-295587");

            AddCategory(scroll, "ICONS & UI");
            AddCreditRow(scroll, "Game Weapon Icons Package",                     "iconsmith42",        "https://assetstore.unity.com/packages/2d/gui/icons/game-weapon-icons-package-285331");
            AddCreditRow(scroll, "Skymon Icon Pack Free",                         "pixelwren",          "https://assetstore.unity.com/packages/2d/gui/icons/skymon-icon-pack-free-282424");

            AddCategory(scroll, "VISUAL EFFECTS");
            AddCreditRow(scroll, "Free Quick Effects Vol. 1",                     "Jordan Vale Prod",   "https://assetstore.unity.com/packages/vfx/particles/free-quick-effects-vol-1-304424");

            AddCategory(scroll, "AUDIO");
            AddCreditRow(scroll, "Sci-fi Guns SFX Pack",                          "Chris Holm",         "https://assetstore.unity.com/packages/audio/sound-fx/sci-fi-guns-sfx-pack-181144");

            AddCategory(scroll, "SOUND EFFECTS (Freesound.org)");
            AddCreditRow(scroll, "Sci-fi corridor door",                          "soundcrafter",       "https://freesound.org/s/744171/");
            AddCreditRow(scroll, "Button / terminal clicks",                      "soundcrafter",       "https://freesound.org/s/751297/");
            AddCreditRow(scroll, "Adding machine ratchet click",                  "tinkerbox",          "https://freesound.org/s/637737/");
            AddCreditRow(scroll, "Lock mechanism beeps",                          "tinkerbox",          "https://freesound.org/s/635737/");
            AddCreditRow(scroll, "Hit impact",                                    "QuietKettle",        "https://freesound.org/s/660770/");
            AddCreditRow(scroll, "Light fire sound",                              "foleyhound",         "https://freesound.org/s/507724/");
            AddCreditRow(scroll, "Cybernetic blaster gun",                        "synthbird77",        "https://freesound.org/s/849804/");
            AddCreditRow(scroll, "Futuristic inspect UI",                         "uiblips",            "https://freesound.org/s/702805/");

            AddCategory(scroll, "FONTS");
            AddCreditRow(scroll, "JetBrains Mono",                                "JetBrains",          "https://www.jetbrains.com/lp/mono/");

            // The list is added once fully built, between the title and the back button, so only
            // the list scrolls.
            panel.Add(scroll);

            // The null-conditional call means a click with no subscriber does nothing; the
            // listener decides where to go.
            Button backButton = new Button(() => OnBack?.Invoke()) { text = "BACK" };
            backButton.AddToClassList("menu-button");
            backButton.AddToClassList("menu-button--primary");
            backButton.style.alignSelf = Align.Center;
            backButton.style.marginTop = 20;
            panel.Add(backButton);

            Add(panel);
        }

        /// <summary>
        /// Same shape as the controls screen's helper, but with the credits-screen class, so the
        /// two headings are styled separately.
        /// </summary>
        private static void AddCategory(VisualElement parent, string text)
        {
            Label label = new Label(text);
            label.AddToClassList("credits-screen__category");
            parent.Add(label);
        }

        /// <summary>
        /// Builds one row: the label becomes a button that opens url when clicked, and the
        /// description sits beside it as plain text. Each lambda captures its own url argument, so
        /// every row opens its own link. The url is passed on unchanged, with no check for empty or
        /// malformed values.
        /// </summary>
        private static void AddCreditRow(VisualElement parent, string label, string description, string url)
        {
            VisualElement row = new VisualElement();
            row.AddToClassList("credits-screen__row");

            Button nameButton = new Button(() => Application.OpenURL(url)) { text = label };
            nameButton.AddToClassList("credits-screen__link");
            row.Add(nameButton);

            // The description is a plain label, not a link, so only the name is clickable.
            Label descLabel = new Label(description);
            descLabel.AddToClassList("credits-screen__description");
            row.Add(descLabel);

            parent.Add(row);
        }
    }
}
