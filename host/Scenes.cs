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
        public const string Logo = "LogoScene";

        public static void Register()
        {
            Driver.RegisterScene(Logo, BuildLogo);
            Driver.RegisterScene("LoadingScene", BuildLoading);
            Driver.RegisterScene("MainMenuScene", () => BuildMainMenu());
        }

        public static T Ui<T>(string name, Transform parent = null) where T : Component
        {
            var go = Driver.Object(name, parent, true);
            var c = go.AddComponent<T>();
            go.SetActive(true);
            return c;
        }

        static void BuildLogo()
        {
            var go = Driver.Object("Logo");
            var image = Ui<Image>("MainImage", go.transform);
            Driver.Add<CLogoScene>(go, ("mainImage", image), ("_configHandler", Resources.Load<ConfigHandler>("XmlConfigHandler")));
            Ui<Image>("StudioLogo", go.transform).gameObject.AddComponent<CLogoChange>();
            go.SetActive(true);
        }

        static void BuildLoading()
        {
            var go = Driver.Object("Loading");
            var progress = Ui<Image>("progress", go.transform);
            Ui<Image>("PressAnyKey", progress.transform);
            var photo = Ui<Image>("Photo", go.transform);
            photo.gameObject.AddComponent<CImageHolder>().Sprites.Add(Resources.Load<Sprite>("Loading/Photo1"));
            var caption = Driver.Object("Caption", go.transform, true);
            var name = Ui<Text>("Name", caption.transform);
            caption.SetActive(true);
            Ui<Image>("Line", go.transform);
            var quote = Ui<Text>("QuoteText", go.transform);
            Driver.Add<CLoadingScene>(go, ("progress", progress), ("Photo", photo), ("Name", name), ("QuoteText", quote));
            go.SetActive(true);
        }

        public static CMainMenuScene BuildMainMenu()
        {
            var canvas = Driver.Object("Canvas", null, true);
            var root = canvas.AddComponent<Panel>();
            var closed = Driver.Object("collection_close_panel", canvas.transform, true).AddComponent<Panel>();
            Driver.Set(closed, "Parent", root);
            var mode = Driver.Object("game_mode_panel", canvas.transform, true).AddComponent<Panel>();
            Driver.Set(mode, "Parent", root);
            var menu = Driver.Add<CMainMenuScene>(canvas, ("collection_close_panel", closed), ("game_mode_panel", mode));
            canvas.SetActive(true);
            return menu;
        }
    }
}
