/*
 * Boots the game in a temporary home and checks start-up. It expects one of each manager, profile
 * and settings files in the platform's folders, logo scenes that keep their timing, the loading
 * screen between scenes, text lookup with its fallbacks, encoded profiles guarded by a hash, and a
 * zip save whose parts are replaced whole. Tests that boot a second time call Restart first. Tests
 * that change asset files call CopyAssets before the boot that reads them.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using StandIn;
using UnityEngine;
using Xunit;
using game;

namespace Game.Tests
{
    public class BootTests : GameTest
    {
        /// <summary>
        /// Common settings sit under the game folder in .local/share and profiles under .config,
        /// both found through GameFolder on the shared test base.
        /// </summary>
        string SettingsFile => Path.Combine(GameFolder(".local/share"), "common_settings");
        string ProfileFolder => GameFolder(".config");

        [Fact]
        public void StartKeepsOneOfEachManagerAndLoadsTheLastPlayer()
        {
            Boot(toMainMenu: true);
            // Each manager must exist exactly once after reaching the main menu, so a second copy
            // left by a scene change would fail Assert.Single.
            foreach (var type in new[] { typeof(GameController), typeof(TextReplaceController), typeof(game.SceneManager), typeof(ProfileManager), typeof(SoundManager), typeof(CScreenResolutionController) })
                Assert.Single(Object.FindObjectsOfType(type));
            Assert.True(Directory.Exists(ProfileFolder));
            // A fresh home starts on the default profile named player.
            Assert.Equal("player", ProfileManager.GetCurrentProfileName());

            ProfileManager.CreateProfile("Astrid");
            ProfileManager.SetString("last_player_name", "Astrid");
            // The settings file is checked right after Application.Quit, the point where it has to
            // be on disk.
            Application.Quit();
            Assert.True(File.Exists(SettingsFile));

            // Restart drops the running game, so the second boot can only learn Astrid from the
            // saved last_player_name.
            Restart();
            Boot(toMainMenu: true);
            Assert.Equal("Astrid", ProfileManager.GetCurrentProfileName());
        }

        [Fact]
        public void TheStartOnAHomeWithoutItsDataFoldersMakesThemAndSavesUnderThem()
        {
            // The non-recursive delete needs .config to be empty here, while .local goes with its
            // contents. Main must still return 0 and create both again.
            Directory.Delete(Path.Combine(Home, ".config"));
            Directory.Delete(Path.Combine(Home, ".local"), true);
            Assert.Equal(0, Host.Program.Main());
            Assert.True(File.Exists(Path.Combine(ProfileFolder, "player.xml")));
            Assert.True(File.Exists(SettingsFile));
        }

        [Fact]
        public void OnAnotherPlatformTheStartKeepsProfilesInThePersistentDataFolder()
        {
            // On the Linux player platform the saved profile lands in the persistent folder, not
            // in .config.
            Application.platform = RuntimePlatform.LinuxPlayer;
            Boot(toMainMenu: true);
            ProfileManager.SaveProfile();
            Assert.True(File.Exists(Path.Combine(GameFolder("persistent"), "player.xml")));
        }

        [Fact]
        public void LogosShowForTheirTimeAndAKeySkipsASkippableOne()
        {
            var assets = CopyAssets();
            // There are three logos. The first two share one picture, and the third names a
            // picture file that is not among the assets.
            File.WriteAllText(Path.Combine(assets, "StreamingAssets/Logos/Logos.xml"),
                "<Logos><Logo a=\"Logos/studio.png\" b=\"1000\" c=\"false\"/><Logo a=\"Logos/studio.png\" b=\"1000\" c=\"true\"/><Logo a=\"Logos/missing.png\" b=\"1000\" c=\"true\"/></Logos>");
            Boot();
            Driver.Frame();
            var logo = Object.FindObjectOfType<CLogoScene>();
            var first = logo.mainImage.sprite;
            // The copied studio picture is 8 pixels wide, which shows it was the one loaded.
            Assert.Equal(8, first.texture.width);
            // Holding Space for 3 seconds over the first logo must not skip it. The sprite object
            // is unchanged after release and only differs 0.6 seconds later.
            Driver.KeyDown(KeyCode.Space);
            Driver.Run(3f);
            Driver.KeyUp(KeyCode.Space);
            Assert.Same(first, logo.mainImage.sprite);
            Driver.Run(0.6f);
            Assert.NotSame(first, logo.mainImage.sprite);
            // A single press on the next logo reaches LoadingScene within 0.2 seconds, and the
            // main menu has to follow within 5.
            Driver.PressKey(KeyCode.Space);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "LoadingScene", 0.2f));
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "MainMenuScene", 5f));
        }

        [Fact]
        public void MoveToSceneGoesThroughTheLoadingScreenAndSetsTheLevelNumber()
        {
            Boot(toMainMenu: true);
            // LoadingScene is active after one frame, and one second after the map is shown no
            // loading screen object is left.
            game.SceneManager.Instance.MoveToScene("MapScene");
            Driver.Frame();
            Assert.Equal("LoadingScene", Driver.ActiveScene);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "MapScene", 5f));
            Driver.Run(1f);
            Assert.Null(Object.FindObjectOfType<CLoadingScene>());

            // The number is taken from the scene name as soon as MoveToScene is called, before any
            // frame runs: Level_3 gives 3. The loading screen shows the level name two frames
            // later.
            game.SceneManager.Instance.MoveToScene("Level_3");
            Assert.Equal(3, GameController.CurrentLevelNumber);
            Driver.Frames(2);
            Assert.Equal("Level 3", Object.FindObjectOfType<CLoadingScene>().Name.text);
            Assert.True(Driver.RunUntil(() => Driver.ActiveScene == "Level_3", 5f));
        }

        [Fact]
        public void TextsComeFromTheStringsFileOrTheDefaultConfig()
        {
            Boot();
            // Known keys come from the strings file, and an unknown key comes back unchanged as
            // its own text.
            Assert.Equal("Level 2", TextReplaceController.GetTextByKey("level_2_name"));
            Assert.Equal("no_such_key", TextReplaceController.GetTextByKey("no_such_key"));
            // The test expects the built key level_7_name itself back from GetTextWithParameter.
            Assert.Equal("level_7_name", TextReplaceController.GetTextWithParameter("ToLevelName", 7));
            Assert.Equal("Level 1", TextReplaceController.GetLevelName(1));

            Restart();
            var assets = CopyAssets();
            // Without the strings file the level name comes from the default config, marked with
            // (default).
            File.Delete(Path.Combine(assets, "StreamingAssets/Strings/strings_en.xml"));
            Boot();
            Assert.Equal("Level 1 (default)", TextReplaceController.GetLevelName(1));
        }

        [Fact]
        public void AProfileIsSavedEncodedAndAChangedByteIsCaught()
        {
            Boot();
            ProfileManager.CreateProfile("Sigrun");
            ProfileProperty.SetLevelMedal(4, 2);
            ProfileManager.SaveProfile();
            var file = Path.Combine(ProfileFolder, "Sigrun.xml");
            var bytes = File.ReadAllBytes(file);
            // The user name must not appear in the raw file, so the profile is not stored as plain
            // XML.
            Assert.DoesNotContain("Sigrun", System.Text.Encoding.UTF8.GetString(bytes));
            var plain = CryptoModules.BlockDecodeFile(file);
            // After decoding, the first 16 bytes are the MD5 digest of everything after them, and
            // that remainder is the profile XML.
            Assert.Equal(MD5.HashData(plain.Skip(16).ToArray()), plain.Take(16).ToArray());
            Assert.Contains("<User_name>Sigrun</User_name>", System.Text.Encoding.UTF8.GetString(plain.Skip(16).ToArray()));

            // Loading another profile first makes sure the medal read next comes from the Sigrun
            // file.
            ProfileManager.LoadProfile("player");
            Assert.Equal(READ_PROFILE_RESULT.READ_SUCCESS, ProfileManager.LoadProfile("Sigrun"));
            Assert.Equal(2, ProfileProperty.GetLevelMedal(4));

            // XOR with 0x20 flips one bit of the middle byte, for example 0x41 becomes 0x61. Both
            // the check and a full load must report HASH_DOES_NOT_MATCH, and the failed load
            // leaves the medal at 0.
            bytes[bytes.Length / 2] ^= 0x20;
            File.WriteAllBytes(file, bytes);
            Assert.Equal(READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH, ProfileManager.CheckProfile("Sigrun"));
            Assert.Equal(READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH, ProfileManager.LoadProfile("Sigrun"));
            Assert.Equal(0, ProfileProperty.GetLevelMedal(4));
        }

        [Fact]
        public void AZipSaveKeepsEachPartAsLastWritten()
        {
            var io = new StreamFileIO(Home);
            // The first text is longer than the second. If the part were not replaced whole, the
            // read would show the tail of the first save after second.
            foreach (var text in new[] { "a longer first save", "second" })
                using (var writer = new StreamWriter(io.WriteToFile("saves/game.zip", "state")))
                    writer.Write(text);
            using (var reader = new StreamReader(io.LoadFromFile("saves/game.zip", "state")))
                Assert.Equal("second", reader.ReadToEnd());
        }
    }
}
