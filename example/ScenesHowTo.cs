// Scene builders for the how-to-play screens (Controls, Instructions) and a small scene holding the
// two engine test scripts (TestScripts).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Controls and Instructions build the same screen and differ only in isControls.
		/// </summary>
		static void HowToPlay(bool isControls)
		{
			var cam = Obj("Main Camera", null, new Vector3(0, 3, -8));
			cam.tag = "MainCamera";
			Add<Camera>(cam);

			var canvas = Obj("HowToPlayCanvas");
			Audio(canvas, "click");
			// The script is handed the camera and the on and off tab sprites.
			var tc = Add<timeline_control>(canvas);
			tc.isControls = isControls;
			tc.camera = cam;
			tc.buttonOn = Art<Sprite>("tab_on");
			tc.buttonOff = Art<Sprite>("tab_off");

			tc.Timeline_Obj = Obj("Timeline");
			// One director plays six timelines, paired by index with six control titles and
			// descriptions.
			var director = Add<PlayableDirector>(tc.Timeline_Obj);
			tc.playableDirectors = new List<PlayableDirector> { director };
			tc.timelines = Arts<TimelineAsset>("timeline", 6).ToList();
			tc.all_txts = Enumerable.Range(1, 6).Select(i => "Control " + i).ToArray();
			tc.all_des = Enumerable.Range(1, 6).Select(i => "How control " + i + " works").ToArray();
			tc.Bull = Obj("DemoBull", null, new Vector3(0, 0, 2));
			Add<Animator>(tc.Bull);
			tc.Player_01 = Obj("DemoPlayer01", null, new Vector3(-2, 0, 0));
			Add<Animator>(tc.Player_01);
			tc.Player_02 = Obj("DemoPlayer02", null, new Vector3(2, 0, 0));
			// player_02 is a separate object from Player_02: a hidden child of Timeline.
			tc.player_02 = Obj("player_02", tc.Timeline_Obj, false);

			tc.Tap_Panel = Obj("Tap_Panel", canvas);
			// Each tab button passes its tab name, and the button's name includes it for the tap
			// command.
			tc.game_play_btn = Btn("timeline_control.tap_btns_click game_play", tc.Tap_Panel, () => tc.tap_btns_click("game_play"));
			Add<Image>(tc.game_play_btn);
			tc.controls_btn = Btn("timeline_control.tap_btns_click controls", tc.Tap_Panel, () => tc.tap_btns_click("controls"));
			Add<Image>(tc.controls_btn);
			Btn("timeline_control.back_btn_click", tc.Tap_Panel, tc.back_btn_click);

			tc.game_play_Panel = Obj("game_play_Panel", canvas);
			tc.gp_title = Txt("gp_title", tc.game_play_Panel);
			tc.gp_des = Txt("gp_des", tc.game_play_Panel);
			tc.gp_num_Txt = Txt("gp_num_Txt", tc.game_play_Panel);
			// There are five game-play pages, each with a title, a description and a panel at the
			// same index.
			tc.gp_title_txt = Enumerable.Range(1, 5).Select(i => "Game play " + i).ToArray();
			tc.gp_des_txt = Enumerable.Range(1, 5).Select(i => "How game play " + i + " goes").ToArray();
			tc.panels_list = Enumerable.Range(1, 5).Select(i => Obj("gp_panel" + i, tc.game_play_Panel)).ToArray();
			Btn("timeline_control.left_arrow_btn_click_gp", tc.game_play_Panel, tc.left_arrow_btn_click_gp);
			Btn("timeline_control.right_arrow_btn_click_gp", tc.game_play_Panel, tc.right_arrow_btn_click_gp);

			tc.controls_Panel = Obj("controls_Panel", canvas);
			tc.Txt = Txt("Txt", tc.controls_Panel);
			tc.des_Txt = Txt("des_Txt", tc.controls_Panel);
			tc.num_Txt = Txt("num_Txt", tc.controls_Panel);
			Btn("timeline_control.left_arrow_btn_click", tc.controls_Panel, tc.left_arrow_btn_click);
			Btn("timeline_control.right_arrow_btn_click", tc.controls_Panel, tc.right_arrow_btn_click);

			// These are bare objects with no Button, so they cannot be tapped.
			tc.btn_attack = Obj("btn_attack", canvas);
			tc.btn_analogue = Obj("btn_analogue", canvas);
			tc.btn_charge = Obj("btn_charge", canvas);
			tc.btn_catch = Obj("btn_catch", canvas);
			tc.btn_evade = Obj("btn_evade", canvas);
		}

		static void TestScripts()
		{
			var cam = Obj("Main Camera", null, new Vector3(0, 10, -10));
			cam.tag = "MainCamera";
			cam.transform.rotation = Quaternion.Euler(45, 0, 0);
			Add<Camera>(cam);

			var bull = Obj("TestBull", null, new Vector3(0, 0, 5));
			// The test bull's script gets the Animator on its own object.
			Add<testbullScript>(bull).myAnimator = Add<Animator>(bull);

			// The sphere stands still; the trigger object walks through it and out of the camera's view.
			var sphere = Obj("Sphere", null, new Vector3(6, 0, 0));
			Add<SphereCollider>(sphere);
			var mover = Obj("TriggerObject");
			Add<Renderer>(mover);
			Add<SphereCollider>(mover).isTrigger = true;
			Add<testTriggerScript>(mover).mySphere = sphere.transform;
			// The agent walks at speed 6 toward x = 30.
			var agent = Add<NavMeshAgent>(mover);
			agent.speed = 6;
			agent.destination = new Vector3(30, 0, 0);
		}
	}
}
