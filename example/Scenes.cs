// The host's scene builders: the objects that each scene's scripts look up or are handed in their
// public fields, with plain values, and each control wired to its handler as the scene would.
// Art is a blank placeholder: clips, sprites and textures are named empty objects.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Controls and Instructions both build the how-to screen, told apart by the flag.
		/// </summary>
		public static void Register()
		{
			EngineLoop.scenes["baseScene"] = BaseScene;
			EngineLoop.scenes["Controls"] = () => HowToPlay(true);
			EngineLoop.scenes["Instructions"] = () => HowToPlay(false);
			EngineLoop.scenes["TestScripts"] = TestScripts;
			EngineLoop.scenes["JKTAI"] = SinglePlayer;
			EngineLoop.scenes["newCS2"] = Lobby;
			EngineLoop.scenes[OnlineScene] = OnlineArena;
		}

		// ---- helpers -------------------------------------------------------------------------

		static GameObject Obj(string name, GameObject parent = null, bool active = true)
		{
			// A parent is set with worldPositionStays false, so later local positions are relative
			// to it. The active state is set last, so panels built inactive start hidden.
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			go.SetActive(active);
			return go;
		}

		static GameObject Obj(string name, GameObject parent, Vector3 localPosition)
		{
			// Without a parent, the local position is the world position.
			var go = Obj(name, parent);
			go.transform.localPosition = localPosition;
			return go;
		}

		static T Add<T>(GameObject go) where T : Component, new() => go.AddComponent<T>();

		/// <summary>
		/// The object's name is what Find and the show output use, so the text field can be driven
		/// and read by name.
		/// </summary>
		static Text Txt(string name, GameObject parent, string text = "")
		{
			var t = Add<Text>(Obj(name, parent));
			t.text = text;
			return t;
		}

		static TMPro.TextMeshProUGUI Tmp(string name, GameObject parent, string text = "")
		{
			var t = Add<TMPro.TextMeshProUGUI>(Obj(name, parent));
			t.text = text;
			return t;
		}

		/// <summary>A button named after the handler it is wired to, as the tap command names it.</summary>
		static GameObject Btn(string label, GameObject parent, UnityAction onClick)
		{
			// The tap command matches this name exactly, so a test writes "tap
			// MainUIManager.LetsPlay".
			var go = Obj(label, parent);
			Add<Button>(go).onClick.AddListener(onClick);
			return go;
		}

		static Toggle Tgl(string name, GameObject parent, bool isOn, UnityAction<bool> onChanged)
		{
			var t = Add<Toggle>(Obj(name, parent));
			// The start state is set before the listener is added, so building the scene does not
			// fire the handler.
			t.SetIsOnWithoutNotify(isOn);
			t.onValueChanged.AddListener(onChanged);
			return t;
		}

		static Slider Sld(string name, GameObject parent, UnityAction<float> onChanged)
		{
			// The slider keeps its default value. Only changes made after building reach the
			// handler.
			var s = Add<Slider>(Obj(name, parent));
			s.onValueChanged.AddListener(onChanged);
			return s;
		}

		/// <summary>
		/// The name is all an art object carries, and the show output prints it for sprites and
		/// playing clips.
		/// </summary>
		static T Art<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

		/// <summary>
		/// Numbering starts at 1: Arts&lt;AudioClip&gt;("hit", 2) gives hit1 and hit2.
		/// </summary>
		static T[] Arts<T>(string name, int count) where T : UnityEngine.Object, new() =>
			Enumerable.Range(1, count).Select(i => Art<T>(name + i)).ToArray();

		static AudioSource Audio(GameObject go, string clip = null)
		{
			var a = Add<AudioSource>(go);
			// Without a clip name the source has no clip.
			if (clip != null) a.clip = Art<AudioClip>(clip);
			return a;
		}

		// ---- baseScene: the main menu -----------------------------------------------------------

		static void BaseScene()
		{
			var music = Obj("MenuMusic");
			var musicSource = Audio(music, "menu_music");
			// The menu music loops and plays on awake.
			musicSource.loop = musicSource.playOnAwake = true;
			Add<MenuSoundManager>(music);
			Add<GoogleAdsManagerScript>(Obj("GoogleAdsManager"));

			var canvas = Obj("MenuCanvas");
			Audio(canvas, "click");
			// The canvas carries the click sound and the menu script, whose fields are filled
			// below.
			var ui = Add<MainUIManager>(canvas);
			ui.versionText = Txt("versionText", canvas);
			ui.goldCoins = Txt("goldCoins", canvas);

			// The base panel and left panel start visible, so their buttons can be tapped right
			// after the load.
			ui.basePanel = Obj("basePanel", canvas);
			Btn("MainUIManager.single_player_btn_click", ui.basePanel, ui.single_player_btn_click);
			Btn("MainUIManager.OpenSinglePlayerHelp", ui.basePanel, ui.OpenSinglePlayerHelp);
			Btn("MainUIManager.LetsPlay", ui.basePanel, ui.LetsPlay);
			Btn("MainUIManager.OpenMultiPlayerHelp", ui.basePanel, ui.OpenMultiPlayerHelp);
			Btn("MainUIManager.how_to_play_click", ui.basePanel, ui.how_to_play_click);
			Btn("MainUIManager.controls_btn_click", ui.basePanel, ui.controls_btn_click);
			Btn("MainUIManager.game_play_btn_click", ui.basePanel, ui.game_play_btn_click);
			Btn("MainUIManager.Decorate", ui.basePanel, ui.Decorate);

			ui.leftPanel = Obj("leftPanel", canvas);
			Btn("MainUIManager.SettingsPressed", ui.leftPanel, ui.SettingsPressed);
			Btn("MainUIManager.OpenVideo", ui.leftPanel, ui.OpenVideo);
			ui.howToPlayPanel = Obj("howToPlayPanel", canvas);

			// Built inactive: its toggles and sliders cannot be found until a handler shows the
			// panel.
			ui.settingPanel = Obj("settingPanel", canvas, false);
			ui.audioToggle = Tgl("audioToggle", ui.settingPanel, true, ui.AudioToggleChanged);
			ui.leftCtrToggle = Tgl("leftCtrToggle", ui.settingPanel, true, ui.LeftToggleChanged);
			ui.rightCtrToggle = Tgl("rightCtrToggle", ui.settingPanel, false, ui.RightToggleChanged);
			// The two control toggles share one group, with the left toggle on and the right
			// toggle off.
			ui.leftCtrToggle.group = ui.rightCtrToggle.group = Add<ToggleGroup>(ui.settingPanel);
			ui.bgmSlider = Sld("bgmSlider", ui.settingPanel, ui.BGMsliderChanged);
			ui.sfxSlider = Sld("sfxSlider", ui.settingPanel, ui.SFXsliderChanged);
			Btn("MainUIManager.HowToPlayPressed", ui.settingPanel, ui.HowToPlayPressed);
			Btn("MainUIManager.BackToMainMenu", ui.settingPanel, ui.BackToMainMenu);

			// The quit, no-internet, loading, help and rate-us panels all start hidden.
			ui.quitPanel = Obj("quitPanel", canvas, false);
			Btn("MainUIManager.CloseQuitPanel", ui.quitPanel, ui.CloseQuitPanel);
			Btn("MainUIManager.QuitGameNow", ui.quitPanel, ui.QuitGameNow);

			ui.noInternetPanel = Obj("noInternetPanel", canvas, false);
			Btn("MainUIManager.CloseNoInternetPanel", ui.noInternetPanel, ui.CloseNoInternetPanel);

			ui.loadingPanel = Obj("loadingPanel", canvas, false);
			// The field takes the text's GameObject, not the Text component.
			ui.loadingText = Txt("loadingText", ui.loadingPanel, "Loading...").gameObject;

			ui.singleplayerhelpPanel = Obj("singleplayerhelpPanel", canvas, false);
			Btn("MainUIManager.CloseSinglePlayerHelp", ui.singleplayerhelpPanel, ui.CloseSinglePlayerHelp);
			ui.multiplayerhelpPanel = Obj("multiplayerhelpPanel", canvas, false);
			Btn("MainUIManager.CloseMultiPlayerHelp", ui.multiplayerhelpPanel, ui.CloseMultiPlayerHelp);

			ui.rateusPanel = Obj("rateusPanel", canvas, false);
			Btn("MainUIManager.CloseRateUs", ui.rateusPanel, ui.CloseRateUs);
			Btn("MainUIManager.RateUsClicked", ui.rateusPanel, ui.RateUsClicked);
		}
	}
}
