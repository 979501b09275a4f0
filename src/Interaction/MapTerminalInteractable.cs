/*
 * Terminal that toggles a UI Toolkit panel showing a map picture. Awake hides the document root.
 * Each Interact plays the sound and switches between Open and Close. Open shows the root, blocks
 * input through an optional TerminalInputBlocker, shows the cursor and fills the terminal output
 * with the image and a CLOSE choice; Close reverses those steps. TerminalEvent is a plain
 * serializable pair of date and text.
 */
using System;
using Player;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;
using UI;
using UI.Terminal;

namespace Interaction
{
	[RequireComponent(typeof(UIDocument))]
	[RequireComponent(typeof(TerminalController))]
	public class MapTerminalInteractable : Interactable
	{
		[SerializeField]
		[FormerlySerializedAs("map")]
		private Texture2D mapPicture;
		[SerializeField]
		private AudioSource _audioSource;

		private TerminalController _terminal;
		private TerminalInputBlocker _inputBlocker;
		private UIDocument _document;
		private bool _isOpen;

		private void Awake()
		{
			_terminal = GetComponent<TerminalController>();
			_terminal.SetButtonClickAudioSource(_audioSource);
			// TerminalInputBlocker is not a required component, so this may be null, and Open and
			// Close guard their calls to it.
			_inputBlocker = GetComponent<TerminalInputBlocker>();
			_document = GetComponent<UIDocument>();
			_document.rootVisualElement.style.display = DisplayStyle.None;
		}

		public override void Interact()
		{
			if (_audioSource != null)
				_audioSource.Play();

			if (_isOpen)
				Close();
			else
				Open();
		}

		private void Open()
		{
			_isOpen = true;
			_document.rootVisualElement.style.display = DisplayStyle.Flex;
			_inputBlocker?.SetTerminalOpen(true);
			HUDController.ShowCursor();

			_terminal.AutoScroll = false;
			ShowMap();
		}

		private void ShowMap()
		{
			_terminal.Clear();
			_terminal.SetStatus("MAP");

			var output = _document.rootVisualElement.Q<ScrollView>("terminal-output");
			if (output != null && mapPicture != null)
			{
				var image = new Image
				{
					image = mapPicture,
					scaleMode = ScaleMode.ScaleToFit,
					pickingMode = PickingMode.Ignore
				};
				image.style.width = Length.Percent(100);
				// Keeps the map's proportions at full width; e.g. 1024x512 gives an aspect ratio
				// of 2.
				image.style.aspectRatio = (float)mapPicture.width / mapPicture.height;
				output.Add(image);
			}

			// CLOSE calls Close directly, so closing this way plays no audio, unlike Interact.
			_terminal.AddBottomChoices(("CLOSE", Close));
			_terminal.ScrollToTop();
		}

		private void Close()
		{
			_isOpen = false;
			_inputBlocker?.SetTerminalOpen(false);
			_document.rootVisualElement.style.display = DisplayStyle.None;
			HUDController.RestoreCursorForGameplay();
		}
	}

	[Serializable]
	public class TerminalEvent
	{
		public string date;
		[FormerlySerializedAs("text")]
		[InspectorName("Event")]
		[TextArea(2, 6)]
		public string eventText;
	}
}
