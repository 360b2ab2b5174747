using System;
using StandIn;
using UnityEngine;
using game;

namespace Host
{
    /// <summary>
    /// The start: does the engine's part for the game's code. Boots the game, builds the scenes on
    /// the way from the logo to the main menu, runs frames, prints each scene change and log line,
    /// and exits 0 once the main menu is up.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            Debug.Logged += (message, type) => Console.WriteLine("[" + type + "] " + message);
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene: " + scene.name);
            Scenes.Register();
            // The system's part: the user's application-data folders exist, as they always do on Windows.
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            Driver.Boot(Scenes.Logo, typeof(GameInitializer).Assembly);
            bool up = Driver.RunUntil(() => Driver.ActiveScene == "MainMenuScene" && UnityEngine.Object.FindObjectOfType<CMainMenuScene>() != null, 60f);
            Driver.Run(1f);
            Application.Quit();
            Console.WriteLine(up ? "main menu is up" : "main menu was not reached");
            return up && Driver.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
