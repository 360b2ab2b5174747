/*
 * On Awake, loads every PNG from the 4:3 folder under streaming assets as a sprite, remembers each
 * sprite's file name, and shows the first with a "1/N" counter. Next and previous move one step
 * and stop at the ends without wrapping. Saving copies the same-named file from both the 4:3 and
 * 16:9 folders into the game's image save folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace game {

	public class WallpapersPanelCE : MonoBehaviour
	{
		public Image CurrentWallpaperImage;
		public Text CurrentWallpaperText;
		public MessagePanel MessagePanel;
		
		/// <summary>
		/// Maps a loaded sprite back to its file name so the matching 16:9 file can be found by
		/// name when saving.
		/// </summary>
		private readonly Dictionary<Sprite, string> _spriteToFileNameDict = new Dictionary<Sprite, string>();
		private readonly List<Sprite> _sprites4X3 = new List<Sprite>();
		private string _resourcePath;
		private const string Folder4X3 = "1440X1080";
		private const string Folder16X9 = "1920X1080";
		private int _currentWallpaperIndex;

		public void NextWallpaper()
		{
			if (_currentWallpaperIndex + 1 >= _sprites4X3.Count)
				return;
			_currentWallpaperIndex++;
			CurrentWallpaperImage.sprite = _sprites4X3[_currentWallpaperIndex];
			SetCurrentWallpaperText();
		}

		public void PreviousWallpaper()
		{
			if (_currentWallpaperIndex <= 0)
				return;
			_currentWallpaperIndex--;
			CurrentWallpaperImage.sprite = _sprites4X3[_currentWallpaperIndex];
			SetCurrentWallpaperText();
		}

		public void SaveCurrentWallpaper()
		{
			if (_currentWallpaperIndex >= _sprites4X3.Count)
			{
				Debug.LogError("WallpapersPanelCE - sprite index is out of range.");
				return;
			}			
			Directory.CreateDirectory(GameController.ImagesSavePath);
			var fileName = _spriteToFileNameDict[_sprites4X3[_currentWallpaperIndex]];
			var sourceFilePath4X3 = Path.Combine(_resourcePath, Folder4X3, fileName);
			var sourceFilePath16X9 = Path.Combine(_resourcePath, Folder16X9, fileName);
			// Output name is product name, base file name and aspect tag, e.g. Forest.png becomes
			// "<product> Forest 4x3.png".
			var saveFileName4X3 = Application.productName + " " + Path.GetFileNameWithoutExtension(sourceFilePath4X3) + " 4x3.png"; 
			var saveFileName16X9 = Application.productName + " " + Path.GetFileNameWithoutExtension(sourceFilePath16X9) + " 16x9.png"; 
			var resolution4X3SaveFilePath = Path.Combine(GameController.ImagesSavePath, saveFileName4X3);
			var resolution16X9SaveFilePath = Path.Combine(GameController.ImagesSavePath, saveFileName16X9);
			// Existing copies are left untouched and missing sources are skipped; the message is
			// shown either way.
			if (!File.Exists(resolution4X3SaveFilePath) && File.Exists(sourceFilePath4X3))
			{
				File.Copy(sourceFilePath4X3, resolution4X3SaveFilePath);
			}
			if (!File.Exists(resolution16X9SaveFilePath) && File.Exists(sourceFilePath16X9))
			{
				File.Copy(sourceFilePath16X9, resolution16X9SaveFilePath);
			}
			MessagePanel.ShowMessage(TextReplaceController.GetTextWithParameter("files_saved_to_folder", GameController.ImagesSavePath));
		}

		private void SetCurrentWallpaperText()
		{
			CurrentWallpaperText.text = string.Format("{0}/{1}", _currentWallpaperIndex + 1, _sprites4X3.Count);
		}

		private void Awake()
		{
			var streamingAssetsPath = Application.streamingAssetsPath;
			_resourcePath = streamingAssetsPath + "/Wallpapers/";
			LoadSprites();
			CurrentWallpaperImage.sprite = _sprites4X3[_currentWallpaperIndex];
			SetCurrentWallpaperText();
		}

		private void LoadSprites()
		{
			var spritesPath = _resourcePath + "/" + Folder4X3 + "/";
			try
			{
				var filesCollection = Directory.GetFiles(spritesPath);
				foreach (var fileName in filesCollection)
				{
					// Checks by substring: "a.png.meta" contains ".png", so the ".meta" test is
					// what excludes it.
					if (fileName.Contains(".meta") || !fileName.Contains(".png"))
						continue;
					Sprite sprite = CommonIncludes.LoadNewSprite(fileName);
					if (sprite == null)
						continue;
					_spriteToFileNameDict[sprite] = Path.GetFileName(fileName);
					_sprites4X3.Add(sprite);
				}
			}
			catch (System.Exception e)
			{
				// Directory errors are logged; sprites loaded before the failure stay in the list.
				Debug.LogError("Error " + e.Message + " while loading wallpaper sprites.");
			}
		}
	}

}
