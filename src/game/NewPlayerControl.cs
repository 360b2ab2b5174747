/*
 * Runs the main-menu player picker. It keeps the profile names stored under the keys
 * "PlayerName0", "PlayerName1" and so on, shows them in the textFields slots, and tracks the
 * highlighted slot in activeIndex. Start checks the stored names and then loads the last player.
 * Selecting, creating and deleting players all rewrite the stored keys through FillPlayersName,
 * then load a profile through SafetyLoadProfile, which also applies the profile's cursor, volume
 * and difficulty settings. The difficulty toggles share flagNotReSetDifficulty, so toggles set
 * from code are not written back to the profile.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

namespace game
{
    public class NewPlayerControl : MonoBehaviour
    {
        private readonly string key = "PlayerName";
        /// <summary>
        /// Sentinel stored as last_player_name when no player exists; SafetyLoadProfile opens the
        /// create panel when it receives this value.
        /// </summary>
        private readonly string defaultValue = "%#$!";

        public List<Text> textFields;
        public CMainMenuScene main;

        public Panel deletePanel;

        public Panel createPanel;
        public Button createPanelCanselButton;
        public Button createPanelOkButton;

        public Panel mesagePanel;

        public InputField inputField;
        public Text messageField;

        public List<Toggle> modeButtons;

        public Text playerNameOnButton;

        private List<string> playersNames;
        /// <summary>
        /// Slot index of the highlighted player. It can equal playersNames.Count, meaning an empty
        /// slot, so readers check it against the count before indexing playersNames.
        /// </summary>
        private int activeIndex;

        private Panel self;
        private bool flagNotReSetDifficulty;

        /// <summary>
        /// Unity runs OnEnable before Start, so self is set before Start uses it. On the first
        /// enable playersNames is still null, so only later enables re-highlight the last player
        /// and refresh the Create button.
        /// </summary>
        private void OnEnable()
        {
            self = GetComponent<Panel>();

            inputField.text = "";
            var lastPlayerName = ProfileManager.GetString("last_player_name", "");
            if (playersNames != null)
            {
                FindActiveIndex(lastPlayerName);

                // The Create button stays usable only while a free slot remains, e.g. 3 names in 5
                // slots.
                transform.Find("PlayersPanel").Find("Buttons").Find("Create_button").GetComponent<Button>().interactable = playersNames.Count < textFields.Count;
            }

        }

        private void Start()
        {
            self.Open();
            var createButton = transform.Find("PlayersPanel").Find("Buttons").Find("Create_button").GetComponent<Button>();
            // Whenever the panel re-enables all its own buttons, this listener applies the
            // free-slot rule to the Create button again.
            self.SetCustomButtonInteraction.AddListener(() =>
            {
                createButton.interactable = playersNames.Count < textFields.Count;
            });
            

            LoadPlayersName();

            var userNameAcceptedChars = TextReplaceController.GetTextByKey("UserNameAcceptedChars");
            // Input check: a typed lowercase 'l' becomes 'I', and any character missing from the
            // localized accepted-characters string is turned into '\0', which InputField drops.
            inputField.onValidateInput += delegate (string input, int charIndex, char addedChar) {
                if (addedChar == 'l') { addedChar = 'I'; }
                if (userNameAcceptedChars.IndexOf(addedChar) < 0)
                {
                    return '\0';
                }
                return addedChar;
            };

            transform.localPosition = Vector3.zero;

            // When no last player is stored, the sentinel comes back, so SafetyLoadProfile opens
            // the create panel.
            var lastPlayerName = ProfileManager.GetString("last_player_name", defaultValue);
            bool isLoaded;
            isLoaded = SafetyLoadProfile(lastPlayerName);

            // Loads the highlighted player again without closing the picker.
            if (playersNames.Count > 0)
            {
                SelectActivePlayer(false);
            }

            // A successful load of the last player closes the picker only if it is the current
            // panel, since Panel.Close does nothing otherwise.
            if (isLoaded && self.IsCurrent)
            {
                self.Close();
            }
            ReloadPlayerName();
        }

        public void ReloadPlayerName()
        {
            // If no players remain, the welcome text gets an empty name, even if a profile name is
            // still loaded.
            string lastPlayerName = ProfileManager.GetCurrentProfileName();
            if (playersNames.Count <= 0)
            {
                lastPlayerName = "";
            }
            playerNameOnButton.text = TextReplaceController.GetTextWithParameter("MainMenu_WelcomeTxt", lastPlayerName);
        }

        /// <summary>
        /// Loads a profile and applies its settings. The returned flag comes only from
        /// TryLoadProfile, while the cursor, volumes, highlight and difficulty toggles are applied
        /// either way.
        /// </summary>
        private bool SafetyLoadProfile(string profileName)
        {
            var result = TryLoadProfile(profileName);
            GameController.SetSystemCursor(ProfileCommonProperty.CheckSystemCursor());
            if (defaultValue == profileName)
            {
                mesagePanel.Close();
                ActivateCreatePanel(true);
            }
            // If the name is not found, FindActiveIndex points at the first empty slot. The check
            // below then moves the highlight to slot 0: with 2 players and 5 slots, the index
            // becomes 2, and since 2 >= 2 it is set to 0.
            FindActiveIndex(profileName);
            if (activeIndex >= playersNames.Count)
            {
                SetActiveIndex(0);
            }
            // Volumes are read from stored percentages, so 75 becomes 0.75.
            SoundManager.SetMusicVolume(ProfileCommonProperty.GetMusicVolume());
            SoundManager.SetSoundVolume(ProfileCommonProperty.GetSoundVolume());
            SetActivModeButtons((int)ProfileManager.CurrentProfileDifficulty);
            return result;
        }

        /// <summary>
        /// загружает имена игроков
        /// </summary>
        private void LoadPlayersName()
        {
            playersNames = new List<string>();
            StringBuilder wrongName = new StringBuilder();
            int countWrongSaveGame = 0;
            // Reads consecutive keys and stops at the first missing index, so any entry after a
            // gap is never read.
            for (int i = 0; ProfileManager.HasKey(key + i); i++)
            {
                string profileName = ProfileManager.GetString(key + i, "");
                // Names whose profile check fails are listed for the error message and their
                // profiles are deleted, so they drop out of the list.
                if (ProfileManager.CheckProfile(profileName) == READ_PROFILE_RESULT.SUCCESS)
                {
                    playersNames.Add(profileName);
                }
                else
                {
                    countWrongSaveGame++;
                    wrongName.Append(", ");
                    wrongName.Append(profileName);
                    ProfileManager.DeleteProfile(profileName);
                }
            }

            if (countWrongSaveGame != 0)
            {
                // Strips the leading ", " that each append adds: ", A, B" becomes "A, B". Two or
                // more bad names select the plural message key.
                wrongName.Remove(0, 2);
                string idMessage = countWrongSaveGame > 1 ? "ErrorSaveGameMessageSeveral" : "ErrorSaveGameMessageSingle";
                ActivateMessagePanel(idMessage, wrongName.ToString());
            }

            // Keeps the highlight on the last remaining player if the list has shrunk below it.
            if (activeIndex >= playersNames.Count && activeIndex > 0)
            {
                SetActiveIndex(playersNames.Count - 1);
            }
            if (activeIndex < 0)
            {
                activeIndex = 0;
            }
            // Rewrites the keys with no gaps: stored entries A, bad, C become PlayerName0 = A and
            // PlayerName1 = C, and PlayerName2 is deleted.
            FillPlayersName();

            transform.Find("PlayersPanel").Find("Buttons").Find("Create_button").GetComponent<Button>().interactable = playersNames.Count < textFields.Count;

        }

        /// <summary>
        /// Находит и выбирает игрока по имени
        /// </summary>
        /// <param name="searchName"></param>
        private void FindActiveIndex(string searchName)
        {
            // Exact, case-sensitive match. If no name matches, the index becomes
            // playersNames.Count, the first empty slot, which SetActiveIndex ignores when every
            // slot is full.
            for (int i = 0; i < playersNames.Count; i++)
            {
                if (playersNames[i] == searchName)
                {
                    SetActiveIndex(i);
                    return;
                }
            }
            SetActiveIndex(playersNames.Count);
        }

        /// <summary>
        /// Moves the highlight, which is the Image on each text field's parent, from the old slot
        /// to the new one. Indexes at or past the slot count leave everything unchanged.
        /// </summary>
        private void SetActiveIndex(int index)
        {
            if (index >= textFields.Count)
            {
                return;
            }
            textFields[activeIndex].transform.parent.GetComponent<Image>().enabled = false;
            activeIndex = index;
            textFields[activeIndex].transform.parent.GetComponent<Image>().enabled = true;
        }

        /// <summary>
        /// проолняет список игроков в игре
        /// </summary>
        private void FillPlayersName()
        {
            // Every name is written to textFields[i], so the number of names must not exceed the
            // number of slots. Each key is deleted before it is set again.
            for (int i = 0; i < playersNames.Count; i++)
            {
                ProfileManager.DeleteKey(key + i);
                textFields[i].text = playersNames[i];
                ProfileManager.SetString(key + i, playersNames[i]);
            }
            for (int i = playersNames.Count; i < textFields.Count; i++)
            {
                ProfileManager.DeleteKey(key + i);
                textFields[i].text = "";
            }

            // Removes every highlight. The highlight returns only on a later SetActiveIndex call,
            // such as the one in SafetyLoadProfile.
            for (int i = 0; i < textFields.Count; i++)
            {
                textFields[i].transform.parent.GetComponent<Image>().enabled = false;
            }
            ProfileManager.SaveProfile();
        }

        /// <summary>
        /// ставит метку выбора игрока при щелчке на кнопку
        /// </summary>
        /// <param name="b"></param>
        public void ButtonClick(Button b)
        {
            // Clicks are ignored while a child panel, such as the create or message panel, is
            // open.
            if (!self.IsCurrent)
            {
                return;
            }
            // The slot index is the text between parentheses in the button name: "Player (3)"
            // splits into "Player ", "3" and "", so the index is 3.
            int clickIndex = int.Parse(b.name.Split('(', ')')[1]);
            // A click on an empty slot selects the last player instead, e.g. clicking slot 4 with
            // 2 players selects slot 1.
            if (clickIndex >= playersNames.Count)
            {
                clickIndex = playersNames.Count - 1;
            }
            SetActiveIndex(clickIndex);

        }

        /// <summary>
        /// производит проверку наобходимости создания новго игрока
        /// </summary>
        public void ActivateCreatePanelIfNeeded()
        {
            ActivateCreatePanel(playersNames.Count <= 0);
        }

        /// <summary>
        /// активирует создание нового игрока
        /// </summary>
        /// <param name="isActivate"></param>
        public void ActivateCreatePanel(bool isActivate)
        {
            if (isActivate)
            {
                // Fills the field with the localized default name and focuses it. With no players,
                // Cancel is disabled and Esc is ignored, so the user must create a player.
                createPanel.Open();
                inputField.text = TextReplaceController.GetTextByKey("Player");
                inputField.ActivateInputField();
                createPanelCanselButton.interactable = playersNames.Count > 0;
                createPanel.IsIgnoreEsc = playersNames.Count <= 0;
                OnTextChange();
            }
            else
            {
                // Clears the Esc lock, so Esc works again the next time this panel opens.
                createPanel.IsIgnoreEsc = false;
                createPanel.Close();
            }
        }

        /// <summary>
        /// Проверка текста в поле ввода имени для нового игрока
        /// </summary>
        public void OnTextChange()
        {
            // OK is enabled only for non-empty text that differs from every existing name
            // regardless of case, e.g. "bob" is rejected when "Bob" exists.
            createPanelOkButton.interactable = inputField.text.Length > 0;
            for (int i = 0; i < playersNames.Count; i++)
            {
                if (playersNames[i].ToLower() == inputField.text.ToLower())
                {
                    createPanelOkButton.interactable = false;
                }
            }
        }

        /// <summary>
        /// создает нового игрока
        /// </summary>
        public void CreateNewPlayer()
        {
            var newName = inputField.text;
            // This check is case-sensitive; OnTextChange is what rejects names that differ only in
            // case.
            if (newName == "" || playersNames.Contains(newName))
            {
                return;
            }
            if (playersNames.Count < textFields.Count)
            {
                // The highlight moves to the new player's slot before the name is added, because
                // the new name lands at index Count.
                SetActiveIndex(playersNames.Count);
                playersNames.Add(newName);
                FillPlayersName();
                ProfileManager.CreateProfile(newName);
                ProfileManager.SetString("last_player_name", newName);
                SelectActivePlayer(false);
            }
            // The panel closes and the field is cleared even when every slot is full and nothing
            // was added.
            ActivateCreatePanel(false);
            inputField.text = "";
        }

        /// <summary>
        /// Удалить игрока
        /// </summary>
        public void DeleteActivePlayer()
        {
            if (activeIndex >= playersNames.Count)
            {
                return;
            }

            string deleteName = playersNames[activeIndex];
            // If the last name in the list was removed, the highlight steps back one: with A, B, C
            // and C active, removing C moves it to B at index 1.
            playersNames.RemoveAt(activeIndex);
            if (activeIndex >= playersNames.Count && playersNames.Count > 0)
            {
                SetActiveIndex(activeIndex - 1);
            }
            FillPlayersName();
            ProfileManager.DeleteProfile(deleteName);

            // The player who is now highlighted gets loaded. If no player is left, the profile
            // state is reset, the sentinel is stored and the create panel is forced open.
            if (playersNames.Count > 0)
            {
                SelectActivePlayer(false);
                transform.Find("PlayersPanel").Find("Buttons").Find("Create_button").GetComponent<Button>().interactable = playersNames.Count < textFields.Count;
            }
            else
            {
                ProfileManager.Reset();
                ProfileManager.SetString("last_player_name", defaultValue);
                playerNameOnButton.text = "";
                ActivateCreatePanel(true);
            }
        }

        /// <summary>
        /// Выбрать текущего игрока
        /// </summary>
        public void SelectActivePlayer(bool need_close_panel = true)
        {
            if (activeIndex >= playersNames.Count)
            {
                return;
            }
            var selectedPlayerName = playersNames[activeIndex];
            // A profile that fails to load is deleted. DeleteActivePlayer then loads the next
            // remaining player, so failures repeat until one player loads or none remain, and the
            // picker stays open.
            if (!SafetyLoadProfile(selectedPlayerName))
            {
                DeleteActivePlayer();
                need_close_panel = false;
            }
            if (need_close_panel)
            {
                ClosePanel();
            }

            ReloadPlayerName();
        }

        /// <summary>
        /// закрыть текущую панель
        /// </summary>
        public void ClosePanel()
        {
            self.Close();
        }

        /// <summary>
        /// Активировать панель с сообщением
        /// </summary>
        /// <param name="mesage"></param>
        /// <param name="param"></param>
        public void ActivateMessagePanel(string mesage, string param = "")
        {
            mesagePanel.Open();
            if (param == "")
            {
                messageField.text = TextReplaceController.GetTextByKey(mesage);
            }
            else
            {
                messageField.text = TextReplaceController.GetTextWithParameter(mesage, param);
            }
        }

        /// <summary>
        /// Загрузка прфиля игрока
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool TryLoadProfile(string name)
        {
            var rsult = ProfileManager.LoadProfile(name);
            // Only a missing file or a hash mismatch counts as failure; the profile is then
            // deleted and last_player_name is removed. Every other result saves the profile and
            // records it as the last player.
            if (rsult == READ_PROFILE_RESULT.FILE_NOT_FOUND || rsult == READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH)
            {
                ProfileManager.DeleteProfile(name);
                ProfileManager.DeleteKey("last_player_name");
                return false;
            }
            ProfileManager.SaveProfile();
            ProfileManager.SetString("last_player_name", name);
            return true;
        }

        public void SetActivModeButttonsCurentDifficulty()
        {
            SetActivModeButtons((int)ProfileManager.CurrentProfileDifficulty);
        }

        /// <summary>
        /// The difficulty value is used directly as a toggle index, so it must lie within
        /// modeButtons. The chosen toggle is switched on before the others are switched off.
        /// </summary>
        private void SetActivModeButtons(int index)
        {
            // While this flag is set, both ReSetDifficulty methods return at once, so switching
            // toggles here does not write the difficulty back to the profile.
            flagNotReSetDifficulty = true;
            modeButtons[index].isOn = true;
            for (int i = 0; i < modeButtons.Count; i++)
            {
                if (index != i)
                {
                    modeButtons[i].isOn = false;
                }
            }
            flagNotReSetDifficulty = false;
        }

        /// <summary>
        /// Меняет уровень сложности игры
        /// </summary>
        /// <param name="difficulty"></param>
        public void ReSetDifficulty(int difficulty)
        {
            if (flagNotReSetDifficulty)
            {
                return;
            }
            ProfileManager.CurrentProfileDifficulty = (DIFFICULTY_NAMES)difficulty;
            ProfileManager.SaveProfile();
            // With exactly one player the picker closes right after the difficulty is chosen.
            if (playersNames.Count == 1)
            {
                ClosePanel();
            }
        }

        /// <summary>
        /// Меняет уровень сложности игры
        /// </summary>
        public void ReSetDifficultyByButtons()
        {
            if (flagNotReSetDifficulty)
            {
                return;
            }
            // Uses the first toggle that is on, or index 0 if none is on.
            int index = 0;
            for (int i = 0; i < modeButtons.Count; i++)
            {
                if (modeButtons[i].isOn)
                {
                    index = i;
                    break;
                }
            }
            ProfileManager.CurrentProfileDifficulty = (DIFFICULTY_NAMES)index;
            ProfileManager.SaveProfile();
        }

    }
}
