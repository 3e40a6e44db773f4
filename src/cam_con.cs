/*
 * Drives a third-person orbit camera for one tank and turns PC or touch input into movement and
 * aim orders for that tank. On Windows platforms Update reads the keyboard and mouse. Elsewhere it
 * splits touches into a move stick on the left half of the screen and an aim drag on the right
 * half. It then raycasts along the view to choose an aim point, reshapes the move vector according
 * to control_style, and writes move_dir, aim_pos and aim_value into tank_con. LateUpdate orbits
 * the camera around the tank using aim_dir, keeps it above the ground and pulls it in when
 * geometry blocks the view.
 */
using UnityEngine;
using System;

[System.Serializable]
public class cam_con : MonoBehaviour
{
	//target to look
	public LayerMask myLayerMask ;
	public LayerMask camlayermask;
	public GameObject stick_org;
	public UISprite stick_root;
	public UISprite stick_forward;
	public UISprite stick_back;
	public UISprite stick_right;
	public UISprite stick_left;
	public UISprite stick_dir;
	public float stick_alpha;
	public tank_con tank_con;
	public Vector3 move_dir;
	public Vector3 final_dir;
	public Vector2 aim_dir;
	public bool in_aim;
	public float height = 4.5f;
	public float rot_speed = 100;
	public float dis = 10;
	public float final_height ;
	public float ground_dis;
	public Vector2 move_org;
	public Vector2 touch_move_dir;
	public Vector2 aim_org;
	public Vector3 aim_pos ;
	public GameObject aimed_obj;
	public float aim_value;
	public mark_con mark_con;
	public float slide_time;
	public float cur_slide_dir;
	public bool cant_move;
	public bool cant_aim;
	public float look_dis;
	public bool only_rot;
	public int cache_move_value;
	public int move_speak_type;
	public float last_speak;

	public void Start (){
		
	}
	/// <summary>
	/// Requires tank_con to be assigned and to carry a state_con. It tags that tank as the player
	/// and gives it this camera's raycast mask and mark_con. It then places the camera 15 units
	/// behind, 13 to the right and 5 above the tank in the tank's own frame, facing a point height
	/// units above it.
	/// </summary>
	public void setup_player(){
		tank_con.tag = "Player";
		tank_con.ray_layer = myLayerMask;
		tank_con.mark_con = mark_con;
		state_con state_con = tank_con.transform.GetComponent<state_con>();
		state_con.is_player = true;
		transform.position = tank_con.transform.position - tank_con.transform.forward*15 + tank_con.transform.right*13 + tank_con.transform.up * 5;	
		transform.forward = tank_con.transform.position + tank_con.transform.up * height - transform.position ;
	}
	public void Update (){
		if(tank_con){
			///////////pc control
			if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor
			    || Application.platform == RuntimePlatform.WindowsWebPlayer ) {
				move_dir.z = Input.GetAxis("Vertical");
				move_dir.x = Input.GetAxis("Horizontal");
				// The mouse delta becomes aim_dir, clamped to length 1 so it matches the range of
				// the touch aim.
				aim_dir = new Vector2(Input.GetAxis("Mouse X") , Input.GetAxis("Mouse Y") );
				aim_dir = Vector2.ClampMagnitude(aim_dir,1);
				if (Input.GetMouseButtonDown (0)) {
					fire ();
				}
				if (Input.GetMouseButtonDown (1)) {
					change_aim ();
				}


				// Scrolling down zooms out and scrolling up zooms in, in steps of 0.5, with the
				// distance kept within 5..30.
				if(Input.GetAxis("Mouse ScrollWheel")<0){
					dis += 0.5f;
					if(dis > 30) dis = 30;
				}
				else if(Input.GetAxis("Mouse ScrollWheel")>0){
					dis -= 0.5f;
					if(dis < 5) dis = 5;
				}
				
				stick_alpha = 0;
			} else {
				// A touch left of the screen centre drives the move stick, and any other touch
				// drives aim. stick_alpha is reset for each touch, so it ends at 1 only if the
				// last touch processed is on the left half.
				for (int i = 0; i < Input.touchCount; i++) {
					
					stick_alpha = 0;

					if(Input.touches[i].position.x < Screen.width/2){
						
						stick_alpha = 1;
						
						//if begin
						if(Input.touches[i].phase == TouchPhase.Began){
							
							move_org = Input.touches[i].position;
							slide_time = Time.time;
						}

						// if too far
						if(Vector2.Distance(move_org, Input.touches[i].position) > Screen.height/6){ 
							move_org = Vector2.Lerp(move_org, Input.touches[i].position, Time.deltaTime*2 );
						}

						// set move dir
						touch_move_dir = Input.touches[i].position - move_org;
						// Only the direction is kept, so any displacement gives a length of 1.
						touch_move_dir = touch_move_dir.normalized;	

						// Maps pixels to UI units at 800 per screen height, with the screen centre
						// at 0. For example, at 1920x1080 with move_org.x = 480, the result is
						// (480-960)/1080*800 ≈ -355.6.
						float x = (move_org.x - Screen.width/2) / Screen.height * 800;
						stick_org.transform.localPosition = new Vector3(x,stick_org.transform.localPosition.y , stick_org.transform.localPosition.z);

						x = (move_org.y - Screen.height/2) / Screen.height * 800;
						stick_org.transform.localPosition = new Vector3(stick_org.transform.localPosition.x , x , stick_org.transform.localPosition.z);
						
						// Places the knob 0.12 screen heights from the origin along the stick
						// direction.
						x = ( (move_org + touch_move_dir*0.12f*Screen.height).x - Screen.width/2 ) / Screen.height * 800;
						stick_dir.transform.localPosition = new Vector3(x  , stick_dir.transform.localPosition.y , stick_dir.transform.localPosition.z);

						x= ( (move_org + touch_move_dir*0.12f*Screen.height).y - Screen.height/2 ) / Screen.height * 800;
						stick_dir.transform.localPosition = new Vector3(stick_dir.transform.localPosition.x , x , stick_dir.transform.localPosition.z);

						// Style 1 snaps y to 1, 0 or -1 and lights the matching arrow. y above 0.2
						// counts as forward, -0.4..0.2 counts as turning only, and anything lower
						// counts as reverse. x stays analog.
						if(config_ui.config.control_style == 1 ){	
							if(touch_move_dir.y > 0.2f){		
								touch_move_dir.y = 1;
								stick_forward.color = Color.green;
								stick_back.color = Color.white;
								stick_right.color = Color.white;
								stick_left.color = Color.white;
								
							}
							else if(touch_move_dir.y > -0.4f){
								touch_move_dir.y = 0;
								stick_forward.color = Color.white;
								stick_back.color = Color.white;
								if(touch_move_dir.x > 0){
									stick_right.color = Color.green;
									stick_left.color = Color.white;
								}
								else{
									stick_right.color = Color.white;
									stick_left.color = Color.green;
								}
							}
							else{
								touch_move_dir.y = -1;
								stick_forward.color = Color.white;
								stick_back.color = Color.green;
								stick_right.color = Color.white;
								stick_left.color = Color.white;
							}
						}

						// if end
						if(Input.touches[i].phase == TouchPhase.Ended){
							move_org = Vector2.zero;
							touch_move_dir = Vector2.zero;
							stick_forward.color = Color.white;
							stick_back.color = Color.white;
							stick_right.color = Color.white;
							stick_left.color = Color.white;
						}

					}
					// aim control
					else {
						// begin
						if(Input.touches[i].phase == TouchPhase.Began){
							aim_org = Input.touches[i].position;
						}
						// The aim origin slowly chases a held finger, so a steady drag gradually
						// returns aim toward zero.
						aim_org = Vector2.Lerp(aim_org, Input.touches[i].position, Time.deltaTime * 0.5f);	
						aim_dir =  Input.touches[i].position - aim_org ; 
						// The offset is normalised to -1..1 over a ninth of the screen height, and
						// y is further scaled by 0.25. At a height of 1080, 120 px right gives x =
						// 1 and 60 px up gives y = 0.125.
						aim_dir.x = Mathf.Clamp(aim_dir.x , -Screen.height/9 , Screen.height/9) /( Screen.height/9) ;
						aim_dir.y = Mathf.Clamp(aim_dir.y , -Screen.height/9 , Screen.height/9)/( Screen.height/9) *0.25f;
						
						//end
						if(Input.touches[i].phase == TouchPhase.Ended){
							aim_org = Vector2.zero;
							aim_dir = Vector2.zero;
						}
					}
				}

				if(Input.touchCount == 0){
					aim_org = Vector2.zero;
					aim_dir = Vector2.zero;
					move_org = Vector2.zero;
					touch_move_dir = Vector2.zero;

					stick_forward.color = Color.white;
					stick_back.color = Color.white;
					stick_right.color = Color.white;
					stick_left.color = Color.white;

					stick_alpha = 0;		
				}
				move_dir.x = touch_move_dir.x;
				move_dir.z = touch_move_dir.y;
			}






			// aim
			if (in_aim) {
				// Aiming eases the field of view toward 15 instead of 60, quarters aim_dir for
				// finer turning, and eases aim_value toward 0.5 instead of 1.
				GetComponent<Camera>().fieldOfView=Mathf.Lerp(GetComponent<Camera>().fieldOfView, 15 , Time.deltaTime*12);
				aim_dir *= 0.25f;
				aim_value = Mathf.Lerp(aim_value , 0.5f , Time.deltaTime*12);
			}
			else{
				GetComponent<Camera>().fieldOfView=Mathf.Lerp(GetComponent<Camera>().fieldOfView, 60 , Time.deltaTime*12);
				aim_value = Mathf.Lerp(aim_value , 1 , Time.deltaTime*12);
			}



	
			RaycastHit hit = new RaycastHit();
			// Hits are accepted only beyond dis + 2, which skips colliders between the camera and
			// the tank. Otherwise the aim point lies 800 units straight ahead.
			if(Physics.Raycast(transform.position,transform.forward,out hit,800,myLayerMask) && hit.distance > dis + 2){
				aim_pos = hit.point;
				aimed_obj = hit.collider.gameObject;
			} else {
				aimed_obj = null;
				aim_pos = transform.position + transform.forward * 800 ;		
			}
				

			// final dir
			final_dir = move_dir;

			// In style 0, stick input is turned from camera space into the tank's local space, so
			// pushing up moves toward where the camera faces.
			if(config_ui.config.control_style == 0 && move_dir.z != 0){
			
				final_dir = transform.TransformDirection(new Vector3(move_dir.x , 0 , move_dir.z) );
				final_dir = tank_con.transform.InverseTransformDirection( new Vector3(final_dir.x , 0 , final_dir.z) );
			
				// For 0.5 s after a touch begins, z snaps to 1, 0 or -1 and that value is latched
				// in cur_slide_dir. slide_time is set only on the touch path.
				if(Time.time - slide_time < 0.5f){
					if(final_dir.z > 0) final_dir.z = 1;
					else if(final_dir.z > -0.4f) final_dir.z = 0;
					else final_dir.z = -1 ;

					cur_slide_dir = final_dir.z;
				}
				else{		
					// Afterwards the latch governs z. A forward latch allows only 1 or 0. A
					// reverse latch allows -1, and switches to forward only above 0.6; for
					// example, z = 0.5 becomes 0.
					if(cur_slide_dir >= 0){
						if(final_dir.z > 0) final_dir.z = 1;
						else final_dir.z = 0;
					}else{
						if(final_dir.z < 0) final_dir.z = -1;
						else if(final_dir.z > 0.6f){
							final_dir.z = 1;
							cur_slide_dir = 1;
						}
						else final_dir.z = 0;
					}
				}

				// When not driving forward or back, x snaps to ±1 outside a dead zone of 0.1.
				if(final_dir.z == 0) {
					if(final_dir.x > 0.1f) final_dir.x = 1;
					else if(final_dir.x < -0.1f) final_dir.x = -1;
				}

				// Mirrors the turn direction while z is negative.
				if(final_dir.z < 0) final_dir.x = final_dir.x*-1;
			}

			// Held rotate buttons force turning in place and hide the stick. Left is checked last,
			// so it wins if both are held.
			if(in_rot_right){
				final_dir.z = 0;
				final_dir.x = 1;
				stick_alpha = 0;
			}
			if(in_rot_left){
				final_dir.z = 0;
				final_dir.x = -1;
				stick_alpha = 0;
			}

			// Both stick sprites fade toward stick_alpha at a rate of 3 per second.
			stick_root.color = new Color (stick_root.color.r , stick_root.color.g , stick_root.color.b , Mathf.Lerp(stick_root.color.a , stick_alpha , Time.deltaTime*3 ) );
			stick_dir.color = new Color (stick_dir.color.r , stick_dir.color.g , stick_dir.color.b , Mathf.Lerp(stick_root.color.a , stick_alpha , Time.deltaTime*3 ) );

			tank_con.move_dir = final_dir;	
			if(cant_move) tank_con.move_dir = Vector3.zero;
			if(only_rot) tank_con.move_dir.z = 0;

			// Receives final_dir.z before cant_move or only_rot zero the value sent to tank_con.
			check_should_speak(final_dir.z);

			tank_con.aim_pos = aim_pos;
			tank_con.aim_value = aim_value;
		}


	}

	/// <summary>
	/// Plays a move cue when z reaches 0.7 or more, and an idle cue when |z| drops below 0.01.
	/// cache_move_value ensures each change is reported once. After a cue, last_speak is pushed
	/// 2.4–5.2 s ahead. A change that arrives inside that window updates the cache but plays
	/// nothing. Values between these two bands trigger nothing.
	/// </summary>
	public void check_should_speak (float values )
	{
		bool can_speak = false;
		if(values>= 0.7f){
			if(cache_move_value != 1){
				can_speak = true;
				cache_move_value = 1;
				move_speak_type = 1;
			}
		}
		else{
			if( Mathf.Abs(values) < 0.01f && cache_move_value !=0){
				can_speak = true;
				cache_move_value = 0;
				move_speak_type = 0;
			}
		}

		if(Time.time - last_speak > 0){
			if(can_speak){
				last_speak = Time.time + UnityEngine.Random.Range(2.4f , 5.2f );
				can_speak = false;
				if(move_speak_type == 0){
					// Cues go only for a tank with a mark_con. They are sent to the main camera as
					// a message that needs no receiver.
					if(tank_con.mark_con) Camera.main.SendMessage("sound_con_idle" , SendMessageOptions.DontRequireReceiver);
				}else{
					if(tank_con.mark_con) Camera.main.SendMessage("sound_con_move" , SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}


	public void change_aim (){
		if(in_aim) in_aim = false;
		else in_aim = true;
	}

	public void fire (){
		if (tank_con) {
			tank_con.tank_fire (true);
		}
	}

	/// <summary>
	/// Runs after movement so the camera uses the tank's final position for the frame.
	/// </summary>
	public void LateUpdate (){
		if( tank_con && !cant_aim){
			
			RaycastHit hit= new RaycastHit();

			// Clears pitch so forward stays horizontal for the orbit and the back-offset. LookAt
			// restores the pitch at the end.
			transform.localEulerAngles = new Vector3(0 , transform.localEulerAngles.y , transform.localEulerAngles.z);
			
			ground_dis = 0;

			hit = new RaycastHit();
			// ground_dis is the drop to anything within 40 units below, or 0 if nothing is hit.
			if(Physics.Raycast(transform.position , -Vector3.up , out hit , 40)){
				ground_dis = hit.distance;
			}else{
				ground_dis = 0;
			}

			// Yaw speed is aim x × rot_speed × invert × sensitivity/5.001. With x = 1, rot_speed
			// 100, invert 1 and sensitivity 5, that is ≈ 99.98 degrees per second.
			transform.RotateAround(tank_con.transform.position , Vector3.up , Time.deltaTime*aim_dir.x*rot_speed*config_ui.config.invert_x * (config_ui.config.control_sensitivity / 5.001f) );
			// Vertical aim changes height at a quarter of the yaw rate rather than rotating.
			final_height -= aim_dir.y*Time.deltaTime*0.25f*rot_speed*config_ui.config.invert_y * (config_ui.config.control_sensitivity/5.001f)  ;
			// The lower bound is ground level + 1 relative to the tank, capped at 10; the upper
			// bound is 11. For example, a camera at y 8 with ground 6 below and the tank at y 1
			// gives a lower bound of 2.
			final_height = Mathf.Clamp(final_height, Mathf.Min( transform.position.y-ground_dis+1-tank_con.transform.position.y , 10) , 11);
			transform.position = tank_con.transform.position + new Vector3(0, final_height ,0);

			
			// Casts back from the look target for dis on camlayermask. A hit whose bounds x + z
			// exceed 1.3 pulls look_dis to the hit distance minus 0.5. Smaller hits and misses
			// ease look_dis back to dis.
			if(Physics.Raycast(tank_con.transform.position + tank_con.transform.up * height , -transform.forward, out hit ,dis , camlayermask)){  
				if(hit.collider.bounds.size.x + hit.collider.bounds.size.z > 1.3f) look_dis = Mathf.Lerp(look_dis , hit.distance-0.5f , Time.deltaTime*30);
				else look_dis =  Mathf.Lerp(look_dis , dis , Time.deltaTime*30);	
			}
			else{
				look_dis =  Mathf.Lerp(look_dis , dis , Time.deltaTime*30);	
			}

			transform.position = transform.position - transform.forward*look_dis;
			transform.LookAt(tank_con.transform.position+new Vector3(0,height,0));
		}

	}
	public bool in_rot_right;
	public bool in_rot_left;
	
	/// <summary>
	/// These hooks set or clear the rotate flags that Update reads while a turn button is held.
	/// </summary>
	public void cam_con_turn_left(){ in_rot_left = true;}
	public void cam_con_release_left(){ in_rot_left = false;}
	public void cam_con_turn_right(){ in_rot_right = true;}
	public void cam_con_release_right(){ in_rot_right = false;}
}
