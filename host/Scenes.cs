/*
 * Builds each scene's objects in code when the driver loads that scene. Register maps scene names
 * to builder methods. Each builder creates its objects, adds the game's components, fills their
 * serialized fields by name through Driver.Add or Driver.Set, and wires buttons and value-change
 * listeners. It activates the root only after all of that is in place. The main menu builder hangs
 * every sub-panel off one root Panel and hands its own menu methods to the buttons. The player
 * picker and settings panels come from their own builders. Ui, Node and Btn are the shared helpers
 * for creating a child with one component, an empty container, or a button with a click listener.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using game;

namespace Host
{
    /// <summary>
    /// The scenes are not in the repository, so their objects are built here in code when each
    /// scene loads, with the fields a scene file would set.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The scene Program passes to Driver.Boot, so it is the first one built.
        /// </summary>
        public const string Logo = "LogoScene";

        /// <summary>
        /// Program calls this before Driver.Boot, so every scene name, including the boot scene,
        /// has a builder by the time it loads.
        /// </summary>
        public static void Register()
        {
            Driver.RegisterScene(Logo, BuildLogo);
            Driver.RegisterScene("LoadingScene", BuildLoading);
            // The lambda drops the CMainMenuScene that BuildMainMenu returns, so the call fits
            // alongside the two void builders.
            Driver.RegisterScene("MainMenuScene", () => BuildMainMenu());
        }

        /// <summary>
        /// With a null parent the object is created at the root. The component is returned so
        /// callers can reach its transform or gameObject to nest further children under it.
        /// </summary>
        public static T Ui<T>(string name, Transform parent = null) where T : Component
        {
            var go = Driver.Object(name, parent, true);
            var c = go.AddComponent<T>();
            // The component is added before activation, so it already exists when the object goes
            // live.
            go.SetActive(true);
            return c;
        }

        /// <summary>
        /// The logo scene is one Logo root holding two images. CLogoScene gets the main image and
        /// the config handler loaded from Resources. The studio logo image carries CLogoChange.
        /// </summary>
        static void BuildLogo()
        {
            var go = Driver.Object("Logo");
            var image = Ui<Image>("MainImage", go.transform);
            Driver.Add<CLogoScene>(go, ("mainImage", image), ("_configHandler", Resources.Load<ConfigHandler>("XmlConfigHandler")));
            Ui<Image>("StudioLogo", go.transform).gameObject.AddComponent<CLogoChange>();
            // The root is activated last, so the components start with their fields already set.
            go.SetActive(true);
        }

        static void BuildLoading()
        {
            var go = Driver.Object("Loading");
            var progress = Ui<Image>("progress", go.transform);
            Ui<Image>("PressAnyKey", progress.transform);
            var photo = Ui<Image>("Photo", go.transform);
            // The holder's sprite list gets exactly one sprite, so the photo has a single choice.
            photo.gameObject.AddComponent<CImageHolder>().Sprites.Add(Resources.Load<Sprite>("Loading/Photo1"));
            // Caption is a plain container made without Ui, so it is activated here by hand after
            // its Name text is added.
            var caption = Driver.Object("Caption", go.transform, true);
            var name = Ui<Text>("Name", caption.transform);
            caption.SetActive(true);
            Ui<Image>("Line", go.transform);
            var quote = Ui<Text>("QuoteText", go.transform);
            Driver.Add<CLoadingScene>(go, ("progress", progress), ("Photo", photo), ("Name", name), ("QuoteText", quote));
            go.SetActive(true);
        }

        /// <summary>
        /// One Panel on the Canvas is the root. Every menu sub-panel names it as Parent. Every
        /// *_button sits in the Buttons node, which is set as the root's ButtonHolder.
        /// </summary>
        public static CMainMenuScene BuildMainMenu()
        {
            var canvas = Driver.Object("Canvas", null, true);
            var root = canvas.AddComponent<Panel>();
            var closed = SubPanel("collection_close_panel", canvas.transform, root);
            var mode = SubPanel("game_mode_panel", canvas.transform, root);
            // The menu component is added once the two panels it references exist. It must exist
            // before the buttons below, whose click actions are its methods.
            var menu = Driver.Add<CMainMenuScene>(canvas, ("collection_close_panel", closed), ("game_mode_panel", mode));
            var buttons = Node("Buttons", canvas.transform);
            root.ButtonHolder = buttons.gameObject;
            Btn("Play_button", buttons, menu.MoveToMapSceneStandart);
            Btn("Collection_button", buttons, menu.MoveToMapSceneCollection);
            Btn("Cartoons_button", buttons, menu.MoveToAllCartoonScene);
            Btn("Extras_button", buttons, menu.MoveToCollectorContentScene);
            Btn("Quit_button", buttons, menu.QuitGame);
            var players = SubPanel("PlayerPanel", canvas.transform, root);
            // The Player button carries a Name text that becomes the control's playerNameOnButton.
            // Clicking the button opens the player panel.
            BuildPlayers(players, Ui<Text>("Name", Btn("Player_button", buttons, players.Open).transform));
            var credits = SubPanel("CreditsPanel", canvas.transform, root);
            var lines = Node("Lines", credits.transform);
            Driver.Add<CreditsPanel>(credits.gameObject, ("HeaderText", Ui<Text>("Header", lines)), ("BodyText", Ui<Text>("Body", lines)));
            Btn("Credits_button", buttons, credits.Open);
            // BuildSettings returns the panel it received, so Open here opens the settings panel.
            Btn("Settings_button", buttons, BuildSettings(SubPanel("SettingsPanel", canvas.transform, root)).Open);
            // The Canvas is activated only after every panel, button and field is in place.
            canvas.SetActive(true);
            return menu;
        }

        /// <summary>The player picker, open when the menu starts: slots, mode toggles, create and message panels.</summary>
        static void BuildPlayers(Panel players, Text welcome)
        {
            // NewPlayerControl sits on the player panel's own object. Its lists, toggles and
            // sub-panels are assigned field by field below.
            var go = players.gameObject;
            var control = go.AddComponent<NewPlayerControl>();
            var list = Node("PlayersPanel", go.transform);
            players.ButtonHolder = list.gameObject;
            control.textFields = new System.Collections.Generic.List<Text>();
            // Three slots, from Slot (0) to Slot (2). Each slot's label is added in loop order, so
            // textFields[i] is the label of slot i.
            for (int i = 0; i < 3; i++)
            {
                var slot = Ui<Button>("Slot (" + i + ")", list);
                // The slot has an Image, but it starts disabled.
                slot.gameObject.AddComponent<Image>().enabled = false;
                // slot is declared inside the loop body, so each listener captures its own button
                // rather than the last one.
                slot.onClick.AddListener(() => control.ButtonClick(slot));
                control.textFields.Add(Ui<Text>("Text", slot.transform));
            }
            var group = Ui<ToggleGroup>("Modes", list);
            control.modeButtons = new System.Collections.Generic.List<Toggle>();
            // The toggles share one ToggleGroup and are added in the order Easy, Normal, Hard.
            // Every change calls ReSetDifficultyByButtons whatever the new value.
            foreach (var name in new[] { "Easy", "Normal", "Hard" })
            {
                var toggle = Ui<Toggle>(name, group.transform);
                toggle.group = group;
                toggle.onValueChanged.AddListener(on => control.ReSetDifficultyByButtons());
                control.modeButtons.Add(toggle);
            }
            var buttons = Node("Buttons", list);
            Btn("Create_button", buttons, () => control.ActivateCreatePanel(true));
            Btn("Delete_button", buttons, control.DeleteActivePlayer);
            Btn("Select_button", buttons, () => control.SelectActivePlayer(true));

            // The create and message panels name the player panel as Parent, not the root.
            control.createPanel = SubPanel("CreatePanel", go.transform, players);
            control.inputField = Ui<InputField>("InputField", control.createPanel.transform);
            control.inputField.onValueChanged.AddListener(text => control.OnTextChange());
            control.createPanelOkButton = Btn("Ok_button", control.createPanel.transform, control.CreateNewPlayer);
            control.createPanelCanselButton = Btn("Cancel_button", control.createPanel.transform, () => control.ActivateCreatePanel(false));
            control.mesagePanel = SubPanel("MessagePanel", go.transform, players);
            control.messageField = Ui<Text>("Text", control.mesagePanel.transform);
            // The message panel's Ok only closes it.
            Btn("Ok_button", control.mesagePanel.transform, control.mesagePanel.Close);
            control.playerNameOnButton = welcome;
            go.SetActive(true);
        }

        /// <summary>The settings panel: volume sliders, cursor, full-screen and hint toggles, an example sound.</summary>
        static Panel BuildSettings(Panel settings)
        {
            var control = settings.gameObject.AddComponent<SettingsPanelControl>();
            settings.gameObject.AddComponent<AudioSource>();
            control.soundSlider = Ui<Slider>("Sound", settings.transform);
            control.musicSlider = Ui<Slider>("Music", settings.transform);
            control.cursorButton = Ui<Toggle>("Cursor", settings.transform);
            control.full_screen_button = Ui<Toggle>("FullScreen", settings.transform);
            control.hints_button = Ui<Toggle>("Hints", settings.transform);
            // The sliders and the cursor and hint toggles call applySettings on every change and
            // ignore the new value. The full-screen toggle calls changeVideoMode instead.
            control.soundSlider.onValueChanged.AddListener(value => control.applySettings());
            control.musicSlider.onValueChanged.AddListener(value => control.applySettings());
            control.cursorButton.onValueChanged.AddListener(on => control.applySettings());
            control.hints_button.onValueChanged.AddListener(on => control.applySettings());
            control.full_screen_button.onValueChanged.AddListener(on => control.changeVideoMode());
            // Ok saves before closing, so leaving through Ok stores the current values.
            Btn("Ok_button", settings.transform, () => { control.saveSettings(); settings.Close(); });
            return settings;
        }

        /// <summary>
        /// The transform parent and the Panel parent are set separately and can differ. For
        /// example, CreatePanel sits under the players object and also names the player panel as
        /// Parent. Unlike Ui and Node, this helper does not call SetActive.
        /// </summary>
        static Panel SubPanel(string name, Transform parent, Panel parentPanel)
        {
            var panel = Driver.Object(name, parent, true).AddComponent<Panel>();
            Driver.Set(panel, "Parent", parentPanel);
            return panel;
        }

        /// <summary>
        /// An empty, active container used only to group children.
        /// </summary>
        public static Transform Node(string name, Transform parent)
        {
            var go = Driver.Object(name, parent, true);
            go.SetActive(true);
            return go.transform;
        }

        /// <summary>
        /// The button is returned so callers can store it, as with createPanelOkButton, or nest
        /// children in it, as with the Player button's Name.
        /// </summary>
        public static Button Btn(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            var button = Ui<Button>(name, parent);
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
