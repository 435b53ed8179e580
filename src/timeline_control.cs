/*
 * Drives a two-tab tutorial screen. The controls tab steps through timelines on one
 * PlayableDirector, showing matching title and description strings and a "page / total" counter.
 * The game-play tab steps through title and description arrays and shows the matching entry of
 * panels_list. tap_btns_click switches tabs: it swaps the button sprites, toggles panels,
 * characters and control buttons, and resets that tab to its first page. Button clicks play the
 * shared AudioSource, whose volume is read from the "sfx" preference with a default of 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.Playables;

public class timeline_control : MonoBehaviour {

	/// <summary>
	/// Static, so whichever instance runs Start last sets it for all instances.
	/// </summary>
	public static AudioSource myAS;

	/// <summary>
	/// Still false during Start's own tap_btns_click call, so selecting the first tab plays no
	/// click sound.
	/// </summary>
	bool isStarted;

	/// <summary>
	/// Index into timelines, all_txts and all_des; it can reach timelines.Count - 1, so both string
	/// arrays need at least that many entries.
	/// </summary>
	public int arrow_num;
	public List<PlayableDirector> playableDirectors;
	public List<TimelineAsset> timelines;     

	public string[] all_txts;
	public string[] all_des;

	public GameObject Timeline_Obj;

	/// <summary>
	/// A separate field from Player_02; only the arrow handlers toggle this one.
	/// </summary>
	public GameObject player_02;
	public Text Txt;
	public Text num_Txt;
	public Text des_Txt;

	public GameObject Tap_Panel;
	public GameObject game_play_Panel;
	public GameObject controls_Panel;
	public GameObject Bull;
	public GameObject Player_01;
	public GameObject Player_02;
	public GameObject camera;

	public GameObject game_play_btn;
	public GameObject controls_btn;
	public GameObject btn_attack;
	public GameObject btn_analogue;
	public GameObject btn_charge;
	public GameObject btn_catch;
	public GameObject btn_evade;

	public Text gp_title;
	public Text gp_des;
	public string[] gp_title_txt;
	public string[] gp_des_txt;
	public int gp_arrow_num;
	public Text gp_num_Txt;
	public GameObject[] panels_list;

	public Sprite buttonOn;
	public Sprite buttonOff;

	/// <summary>
	/// Chooses the tab Start opens: true opens controls, false opens game play.
	/// </summary>
	public bool isControls;

	void Start () {
		myAS = GetComponent <AudioSource> ();//playing audio clip
		float volume = PlayerPrefs.GetFloat ("sfx", 1f);
		myAS.volume = volume;

		// On the controls tab, reset_controls later overwrites these texts with page 0.
		Txt.text = all_txts [arrow_num];	//displaying text
		des_Txt.text = all_des [arrow_num];

		game_play_Panel.SetActive (false);
		controls_Panel.SetActive (false);
		Bull.SetActive (false);
		Player_01.SetActive (false);
		Player_02.SetActive (false);
		btn_attack.SetActive (false);
		btn_analogue.SetActive (false);
		btn_charge.SetActive (false);
		btn_catch.SetActive (false);
		btn_evade.SetActive (false);

		// For example, index 0 with 5 titles shows "1 / 5".
		gp_num_Txt.text = (gp_arrow_num + 1) + " / " + gp_title_txt.Length;

		if (!isControls) {
			tap_btns_click ("game_play");
		} else {
			tap_btns_click ("controls");
		}

		isStarted = true;
	}
	void Update () {	
	}

	public void left_arrow_btn_click(){	
		myAS.Play();    //audio play
		// Hidden first, then shown again below only if the resulting index is the second-to-last
		// timeline.
		player_02.SetActive (false);	//not displaying bull in some cases
		if(arrow_num > 0){
			arrow_num -= 1;
			// Stops the current timeline, then plays the one for the new index on the same
			// director.
			Timeline_Obj.GetComponent <PlayableDirector> ().Stop ();	//getting different time line animations
			Timeline_Obj.GetComponent <PlayableDirector> ().Play(timelines[arrow_num]);

			Txt.text = all_txts [arrow_num];		//displaying different text accordingly to the animation
			des_Txt.text = all_des [arrow_num];

			num_Txt.text = (arrow_num + 1) + " / " + timelines.Count;	//sys num / total num
		} 
		// Checked even when the index did not move; with 6 timelines, player_02 shows at index 4.
		if (arrow_num == timelines.Count-2) {
			player_02.SetActive (true);
		}
	}

	public void right_arrow_btn_click(){
		myAS.Play();
		player_02.SetActive (false);
		// The index stops at the last timeline, Count - 1; past it, only the sound and visibility
		// check run.
		if(arrow_num < timelines.Count-1){
			arrow_num += 1;
			Timeline_Obj.GetComponent <PlayableDirector> ().Stop ();
			Timeline_Obj.GetComponent <PlayableDirector> ().Play(timelines[arrow_num]);

			Txt.text = all_txts [arrow_num];
			des_Txt.text = all_des [arrow_num];

			num_Txt.text = (arrow_num + 1) + " / " + timelines.Count;
		}
		if (arrow_num == timelines.Count-2) {
			player_02.SetActive (true);
		}
	}
		
	public void back_btn_click(){
		myAS.Play();
		SceneManager.LoadScene ("baseScene");
	}

	//_________________________________________ tap tabs ____________________________________


	public void tap_btns_click(string str){
		if (isStarted) {
			myAS.Play ();
		}

		// Any value other than "game_play" opens the controls tab.
		if (str == "game_play") {
			game_play_btn.gameObject.GetComponent <Image> ().sprite = buttonOn;
			controls_btn.gameObject.GetComponent <Image> ().sprite = buttonOff;

			game_play_Panel.SetActive (true);
			controls_Panel.SetActive (false);
			Bull.SetActive (false);
			Player_01.SetActive (false);
			Player_02.SetActive (false);
			btn_attack.SetActive (false);
			btn_analogue.SetActive (false);
			btn_charge.SetActive (false);
			btn_catch.SetActive (false);
			btn_evade.SetActive (false);

			// Switching back always restarts the game-play tab at page 1.
			reset_game_play ();
		} else {
			game_play_btn.gameObject.GetComponent <Image> ().sprite = buttonOff;
			controls_btn.gameObject.GetComponent <Image> ().sprite = buttonOn;

			game_play_Panel.SetActive (false);
			controls_Panel.SetActive (true);
			Bull.SetActive (true);
			Player_01.SetActive (true);
			Player_02.SetActive (false);
			btn_attack.SetActive (true);
			btn_analogue.SetActive (true);
			btn_charge.SetActive (true);
			btn_catch.SetActive (true);
			btn_evade.SetActive (true);
			// Restarts the first timeline, so the controls tab always opens at page 1.
			reset_controls ();
		}
	}

	public void reset_game_play(){

		gp_arrow_num = 0;
		gp_title.text = gp_title_txt [gp_arrow_num];
		gp_des.text = gp_des_txt [gp_arrow_num];
		gp_num_Txt.text = (gp_arrow_num + 1) + " / " + gp_title_txt.Length;
		// Assumes panels_list has at least five entries; only the first five are hidden.
		for (int i = 0; i < 5; i++) {
			panels_list [i].SetActive (false);
		}
		show_current_panel_gp (0);
	}

	/// <summary>
	/// Hides the first five panels and then shows panels_list[num], so among those five only the
	/// current page's panel stays visible.
	/// </summary>
	void show_current_panel_gp(int num){
		for (int i = 0; i < 5; i++) {
			panels_list [i].SetActive (false);
		}
		panels_list [num].SetActive (true);
	}

	public void reset_controls(){
		arrow_num = 0;
		Timeline_Obj.GetComponent <PlayableDirector> ().Stop ();
		Timeline_Obj.GetComponent <PlayableDirector> ().Play(timelines[arrow_num]);

		Txt.text = all_txts [arrow_num];
		des_Txt.text = all_des [arrow_num];

		num_Txt.text = (arrow_num + 1) + " / " + timelines.Count;
	}


	public void left_arrow_btn_click_gp(){
		myAS.Play();
		// At page 0 only the click sound plays.
		if(gp_arrow_num > 0){
			gp_arrow_num -= 1;
			gp_title.text = gp_title_txt [gp_arrow_num];
			gp_des.text = gp_des_txt [gp_arrow_num];
			gp_num_Txt.text = (gp_arrow_num + 1) + " / " + gp_title_txt.Length;

			show_current_panel_gp (gp_arrow_num);
		}
	}

	public void right_arrow_btn_click_gp(){
		myAS.Play();
		// The bound is gp_title_txt's length, so gp_des_txt and panels_list each need at least
		// that many entries.
		if(gp_arrow_num < gp_title_txt.Length-1){
			gp_arrow_num += 1;
			gp_title.text = gp_title_txt [gp_arrow_num];
			gp_des.text = gp_des_txt [gp_arrow_num];
			gp_num_Txt.text = (gp_arrow_num + 1) + " / " + gp_title_txt.Length;

			show_current_panel_gp (gp_arrow_num);
		}
	}
}
