/*
 * Drives a tank-combat HUD on NGUI widgets. Start clones 15 enemy and 15 player health-bar
 * templates and parks each clone off-screen at (-2000,-2000). Main schedules refresh_state, which
 * rescans tagged objects into the parallel enemy/player arrays, updates the own-tank armor diagram
 * and fills the aimed-part panel. Each frame, Update eases the gun crosshair toward the projected
 * aim point, resizes the accuracy ring, and places the health bars by reading those arrays through
 * get_screen_pos. The fired_reload coroutine sets in_reloading, which tells refresh_state to leave
 * the crosshair colour alone while a reload runs.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public class mark_con : MonoBehaviour
{
public UILabel hit_report_uilabel;
public UITweener hit_report_tween;
public UILabel hp_lose_uilabel;
public GameObject hp_lose_org;
public GameObject acc_org;
/// <summary>
/// Ring sprites that Update counter-scales and fired_reload recolours during a reload.
/// </summary>
public UISprite[] acc_point;
public Vector3 local_pos;
public GameObject aim_mark_gun;
/// <summary>
/// World-space point that Update projects every frame to place the gun crosshair.
/// </summary>
public Vector3 gun_aim_pos;
/// <summary>
/// Spread value: the ring scale is 1 + 2.5 × this, so 0 gives 1 and 0.4 gives 2.
/// </summary>
public float cur_aim_acc;
public cam_con cam_con;
public Camera ui_cam;
public UISlider armor_f;
public UISlider armor_l;
public UISlider armor_r;
public UISlider armor_a;
public UISlider armor_t;
public UISlider armor_core;
public UILabel hp_uilabel;
public GameObject armor_body;
public GameObject armor_turret;
public GameObject enemy_hp_org;
/// <summary>
/// Pooled enemy bars: the three arrays have 15 entries each after Start, and slot j shows
/// enemy_all[j].
/// </summary>
public GameObject[] all_enemy_hp;
public UISlider[] all_enemy_hp_slider;
public UILabel[] all_enemy_hp_uilabel;
public GameObject player_hp_org;
public GameObject[] all_player_hp;
public UISlider[] all_player_hp_slider;
public UILabel[] all_player_hp_uilabel;
public GameObject boss_mark;
/// <summary>
/// Rebuilt by refresh_state, with enemy_state_all[j] taken from enemy_all[j], so both arrays keep
/// the same order and length.
/// </summary>
public GameObject[] enemy_all;
public state_con[] enemy_state_all;
/// <summary>
/// Slots for the player's own tank are set to null by refresh_state, so show_player_state draws no
/// bar over it.
/// </summary>
public GameObject[] player_all;
public state_con[] player_state_all;
public UILabel aim_part_uilabel;
public UILabel aim_part_hp_uilabel;
public UISlider aim_part_hp_slider;
public GameObject aim_part_all;
public UISprite aim_mark_gun_uisprite;
/// <summary>
/// True only while fired_reload runs, so refresh_state does not repaint the red crosshair white or
/// green.
/// </summary>
public bool in_reloading;
/// <summary>
/// The pool has a fixed size of 15, so any enemies or players beyond the first 15 get no health
/// bar.
/// </summary>
public virtual void  Start (){
all_enemy_hp=new GameObject[15];
all_enemy_hp_slider=new UISlider[15];
all_enemy_hp_uilabel=new UILabel[15];
all_player_hp=new GameObject[15];
all_player_hp_slider=new UISlider[15];
all_player_hp_uilabel=new UILabel[15];
        for (int j = 0; j < (all_enemy_hp).Length; j++){
        all_enemy_hp[j] =  (GameObject)Instantiate (enemy_hp_org, enemy_hp_org.transform.position, enemy_hp_org.transform.rotation);
        all_enemy_hp[j].transform.parent=enemy_hp_org.transform.parent;
        all_enemy_hp[j].transform.localScale=enemy_hp_org.transform.localScale;
        // Parks the clone outside the visible UI area; bars are hidden this way instead of being
        // deactivated.
        all_enemy_hp[j].transform.localPosition=new Vector3(-2000,-2000);
        all_enemy_hp[j].SetActive (true);
        all_enemy_hp_slider[j]=all_enemy_hp[j].GetComponent<UISlider>();
        all_enemy_hp_uilabel[j]=all_enemy_hp[j].GetComponentInChildren<UILabel>();
        all_player_hp[j] =  (GameObject)Instantiate (player_hp_org, player_hp_org.transform.position, player_hp_org.transform.rotation);
        all_player_hp[j].transform.parent=player_hp_org.transform.parent;
        all_player_hp[j].transform.localScale=player_hp_org.transform.localScale;
        all_player_hp[j].transform.localPosition=new Vector3(-2000,-2000);
        all_player_hp[j].SetActive (true);
        all_player_hp_slider[j]=all_player_hp[j].GetComponent<UISlider>();
        all_player_hp_uilabel[j]=all_player_hp[j].GetComponentInChildren<UILabel>();
        }
        // The boss marker stays active and is hidden each frame by moving it off-screen.
        boss_mark.SetActive (true);
}
public virtual void  Update (){
// The blend factor deltaTime*20 moves the crosshair about a third of the remaining distance per
// frame at 60 fps.
aim_mark_gun.transform.localPosition=Vector3.Lerp(aim_mark_gun.transform.localPosition,get_screen_pos(gun_aim_pos),Time.deltaTime*20);
acc_org.transform.localScale=Vector3.one*(1+cur_aim_acc*2.5f);
        for (int j = 0, len = (acc_point).Length; j < len; j++){
// Counter-scales each point by 1/ring scale so the points keep their on-screen size; a ring scale
// of 2 gives x = 0.5.
float temp_x=1/acc_org.transform.localScale.x;
Vector3 scale_temp=acc_point[j].transform.localScale;
scale_temp.x=temp_x;
acc_point[j].transform.localScale=scale_temp;
scale_temp=acc_point[j].transform.localScale;
// Copies the new x into y so the point stays square.
scale_temp.y=acc_point[j].transform.localScale.x;
acc_point[j].transform.localScale=scale_temp;
        }
show_enemy_state();
show_player_state();
}
/// <summary>
/// Maps a world point into UI units where the screen's half-height is 400 and x is stretched by the
/// aspect ratio. On an 800×400 screen, a screen point of (600,300) becomes
/// x=(200/400)×400×800/400=400 and y=(100/200)×400=200.
/// </summary>
public virtual Vector3 get_screen_pos (Vector3 pos_in){
Vector3 pos_temp=Camera.main.WorldToScreenPoint (pos_in);
pos_temp.x=(pos_temp.x-Screen.width/2)/(Screen.width/2)*400*Screen.width/Screen.height;
pos_temp.y=(pos_temp.y-Screen.height/2)/(Screen.height/2)*400;
// A negative depth means the point is behind the camera, so it goes off-screen; the negated
// comparison also sends a NaN depth off-screen.
if (!(pos_temp.z >= 0)){
pos_temp.x=-2000;
pos_temp.y=-2000;
}
pos_temp.z=0;
return pos_temp;
}
/// <summary>
/// Uses the arrays built by refresh_state, so it needs that method to have run at least once.
/// </summary>
public virtual void  show_enemy_state (){
// Reset every frame, so the marker shows only while a large enemy exists.
boss_mark.transform.localPosition=new Vector3(-2000,-2000);
for (int j = 0; j < (all_enemy_hp).Length; j++){
if ((enemy_all).Length>j){
all_enemy_hp[j].transform.localPosition=get_screen_pos(enemy_all[j].transform.position+Vector3.up*3);
all_enemy_hp_slider[j].value=enemy_state_all[j].core_hp/enemy_state_all[j].data_con.core_max_hp;
all_enemy_hp_uilabel[j].text=enemy_state_all[j].core_hp.ToString("f0")+"/"+enemy_state_all[j].data_con.core_max_hp.ToString("f0");
        // Enemies scaled above 1.05 are treated as bosses; if there are several, the marker
        // follows the last one in the array.
        if (enemy_all[j].transform.localScale.x>1.05f){
        boss_mark.transform.localPosition=get_screen_pos(enemy_all[j].transform.position+Vector3.up*3);
        }
}else{
all_enemy_hp[j].transform.localPosition=new Vector3(-2000,-2000);
}
}
}
public virtual void  show_player_state (){
        for (int j = 0; j < (all_player_hp).Length; j++){
        if ((player_all).Length>j){
            // Unity's object truthiness is false for the nulled own-tank slot and for destroyed
            // objects, so both park the bar.
            if(player_all[j]){
                all_player_hp[j].transform.localPosition=get_screen_pos(player_all[j].transform.position+Vector3.up*3);
                all_player_hp_slider[j].value=player_state_all[j].core_hp/player_state_all[j].data_con.core_max_hp;
                all_player_hp_uilabel[j].text=player_state_all[j].core_hp.ToString("f0")+"/"+player_state_all[j].data_con.core_max_hp.ToString("f0");
            }else{
                all_player_hp[j].transform.localPosition=new Vector3(-2000,-2000);
            }
        }else{
            all_player_hp[j].transform.localPosition=new Vector3(-2000,-2000);
        }
        }
}
/// <summary>
/// Runs on the InvokeRepeating schedule rather than every frame. The order returned by
/// FindGameObjectsWithTag sets which bar slot each unit gets.
/// </summary>
public virtual void  refresh_state (){
enemy_all=GameObject.FindGameObjectsWithTag("enemy");
enemy_state_all=new state_con[(enemy_all).Length];
        for (int j = 0; j < (enemy_all).Length; j++){
enemy_state_all[j]=enemy_all[j].GetComponent<state_con>();
}
player_all=GameObject.FindGameObjectsWithTag("Player");
player_state_all=new state_con[(player_all).Length];
        for (int j = 0; j < (player_all).Length; j++){
player_state_all[j]=player_all[j].GetComponent<state_con>();
// The own tank's state_con stays in player_state_all; only the object slot is cleared.
if(player_state_all[j].is_player){player_all[j]=null;}
        }
if(cam_con.tank_con){
// Each slider shows current over maximum, e.g. 150 of 300 front armor gives 0.5.
armor_f.value=cam_con.tank_con.state_con.front_armor_hp/cam_con.tank_con.data_con.front_armor_max_hp;
armor_r.value=cam_con.tank_con.state_con.side_armor_r_hp/cam_con.tank_con.data_con.side_armor_r_max_hp;
armor_l.value=cam_con.tank_con.state_con.side_armor_l_hp/cam_con.tank_con.data_con.side_armor_l_max_hp;
armor_a.value=cam_con.tank_con.state_con.ass_armor_hp/cam_con.tank_con.data_con.ass_armor_max_hp;
armor_t.value=cam_con.tank_con.state_con.turret_armor_hp/cam_con.tank_con.data_con.turret_armor_max_hp;
armor_core.value=cam_con.tank_con.state_con.core_hp/cam_con.tank_con.data_con.core_max_hp;
hp_uilabel.text=cam_con.tank_con.state_con.core_hp.ToString("f0")+"/"+cam_con.tank_con.data_con.core_max_hp.ToString("f0");
Vector3 cam_flat = new Vector3(cam_con.transform.forward.x,0,cam_con.transform.forward.z);
Vector3 tank_flat = new Vector3(cam_con.tank_con.transform.forward.x,0,cam_con.tank_con.transform.forward.z);
    // Vector3.Angle is unsigned (0–180), so the dot product with the camera's right picks the
    // side: a hull turned 30° to the right gives 330, and one turned 30° to the left gives 30.
    float temp = Vector3.Angle(cam_flat, tank_flat);
if (Vector3.Dot (cam_con.transform.right,  cam_con.tank_con.transform.forward) > 0)
    armor_body.transform.localEulerAngles=new Vector3(armor_body.transform.localEulerAngles.x,armor_body.transform.localEulerAngles.y,360-temp);
else
    armor_body.transform.localEulerAngles=new Vector3(armor_body.transform.localEulerAngles.x,armor_body.transform.localEulerAngles.y,temp);
		// The turret's negated up axis serves as its facing direction, handled with the same side
		// test as the hull.
		temp = Vector3.Angle(cam_flat, new Vector3(-cam_con.tank_con.turret.up.x,0,-cam_con.tank_con.turret.up.z));
if (Vector3.Dot (cam_con.transform.right,  -cam_con.tank_con.turret.up) > 0)
    armor_turret.transform.localEulerAngles=new Vector3(armor_turret.transform.localEulerAngles.x,armor_turret.transform.localEulerAngles.y,360-temp);
else
    armor_turret.transform.localEulerAngles=new Vector3(armor_turret.transform.localEulerAngles.x,armor_turret.transform.localEulerAngles.y,temp);
}
// Resets the colours before the part checks below, so green appears only while a broken part or
// the core is aimed at.
if(!in_reloading)aim_mark_gun_uisprite.color=Color.white;
aim_part_hp_uilabel.color=Color.white;
aim_part_uilabel.color=Color.white;
aim_part_all.SetActive (false);
// Uses the root's tag, so a hit collider on any child of an enemy counts as aiming at that enemy.
if(cam_con.aimed_obj&&cam_con.aimed_obj.transform.root.tag=="enemy"){
aim_part_all.SetActive (true);
state_con n=cam_con.aimed_obj.transform.root.GetComponent<state_con>();
if(cam_con.aimed_obj.tag=="armor_f"){
aim_part_uilabel.text="FRONT";
aim_part_hp_uilabel.text=n.front_armor_hp.ToString("f0")+"/"+n.data_con.front_armor_max_hp.ToString("f0");
aim_part_hp_slider.value=n.front_armor_hp/n.data_con.front_armor_max_hp;
// The negated test treats zero, negative and NaN health as broken.
if(!(n.front_armor_hp>0)){
aim_part_hp_uilabel.text="BROKEN";
aim_part_hp_slider.value=0;
if(!in_reloading)aim_mark_gun_uisprite.color=Color.green;
aim_part_hp_uilabel.color=Color.green;aim_part_uilabel.color=Color.green;
}
}else if(cam_con.aimed_obj.tag=="armor_r"){
aim_part_uilabel.text="RIGHT SIDE";
aim_part_hp_uilabel.text=n.side_armor_r_hp.ToString("f0")+"/"+n.data_con.side_armor_r_max_hp.ToString("f0");
aim_part_hp_slider.value=n.side_armor_r_hp/n.data_con.side_armor_r_max_hp;
if(!(n.side_armor_r_hp>0)){
aim_part_hp_uilabel.text="BROKEN";
aim_part_hp_slider.value=0;
if(!in_reloading)aim_mark_gun_uisprite.color=Color.green;
aim_part_hp_uilabel.color=Color.green;aim_part_uilabel.color=Color.green;
}
}else if(cam_con.aimed_obj.tag=="armor_l"){
aim_part_uilabel.text="LEFT SIDE";
aim_part_hp_uilabel.text=n.side_armor_l_hp.ToString("f0")+"/"+n.data_con.side_armor_l_max_hp.ToString("f0");
aim_part_hp_slider.value=n.side_armor_l_hp/n.data_con.side_armor_l_max_hp;
if(!(n.side_armor_l_hp>0)){
aim_part_hp_uilabel.text="BROKEN";
aim_part_hp_slider.value=0;
if(!in_reloading)aim_mark_gun_uisprite.color=Color.green;
aim_part_hp_uilabel.color=Color.green;aim_part_uilabel.color=Color.green;
}
}else if(cam_con.aimed_obj.tag=="armor_a"){
aim_part_uilabel.text="BACK";
aim_part_hp_uilabel.text=n.ass_armor_hp.ToString("f0")+"/"+n.data_con.ass_armor_max_hp.ToString("f0");
aim_part_hp_slider.value=n.ass_armor_hp/n.data_con.ass_armor_max_hp;
if(!(n.ass_armor_hp>0)){
aim_part_hp_uilabel.text="BROKEN";
aim_part_hp_slider.value=0;
if(!in_reloading)aim_mark_gun_uisprite.color=Color.green;
aim_part_hp_uilabel.color=Color.green;aim_part_uilabel.color=Color.green;
}
}else if(cam_con.aimed_obj.tag=="armor_t"){
aim_part_uilabel.text="TURRET";
aim_part_hp_uilabel.text=n.turret_armor_hp.ToString("f0")+"/"+n.data_con.turret_armor_max_hp.ToString("f0");
aim_part_hp_slider.value=n.turret_armor_hp/n.data_con.turret_armor_max_hp;
if(!(n.turret_armor_hp>0)){
aim_part_hp_uilabel.text="BROKEN";
aim_part_hp_slider.value=0;
if(!in_reloading)aim_mark_gun_uisprite.color=Color.green;
aim_part_hp_uilabel.color=Color.green;aim_part_uilabel.color=Color.green;
}
}else if(cam_con.aimed_obj.tag=="armor_c"){
aim_part_uilabel.text="CORE";
aim_part_hp_uilabel.text=n.core_hp.ToString("f0")+"/"+n.data_con.core_max_hp.ToString("f0");
aim_part_hp_slider.value=n.core_hp/n.data_con.core_max_hp;
// Aiming at the core turns the crosshair green even with health left, unlike the other parts,
// which do this only once broken.
if(!in_reloading)aim_mark_gun_uisprite.color=Color.green;
if(!(n.core_hp>0)){
aim_part_hp_uilabel.text="DEAD";
aim_part_hp_slider.value=0;
if(!in_reloading)aim_mark_gun_uisprite.color=Color.green;
aim_part_hp_uilabel.color=Color.green;aim_part_uilabel.color=Color.green;
}
}
}
}
/// <summary>
/// Paints the crosshair and every ring point red, then turns the points green one by one. It waits
/// reloading_time/count after each point except the last, so 4 points and 2 s give three 0.5 s
/// waits, 1.5 s in total. The crosshair colour is not restored here; the next refresh_state run
/// does that.
/// </summary>
public virtual IEnumerator  fired_reload (float reloading_time){
in_reloading=true;
aim_mark_gun_uisprite.color=Color.red;
for (int j = 0; j < (acc_point).Length; j++){
acc_point[j].color=Color.red;
}
        for (int j = 0; j < (acc_point).Length; j++){
if(j==(acc_point).Length-1){
acc_point[j].color=Color.green;
}else{
acc_point[j].color=Color.green;
yield return  new WaitForSeconds(reloading_time/(acc_point).Length);
}
}
for (int j = 0; j < (acc_point).Length; j++){
acc_point[j].color=Color.white;
}
in_reloading=false;
}
/// <summary>
/// Each call makes its own clone that is destroyed after 2 s, so overlapping hits show overlapping
/// popups.
/// </summary>
public virtual IEnumerator  show_hp_lose (int hp){
// Writes the text onto the template label before cloning.
hp_lose_uilabel.text="-"+hp.ToString();
GameObject new_hp_lose =  (GameObject)Instantiate (hp_lose_org, hp_lose_org.transform.position, hp_lose_org.transform.rotation);
new_hp_lose.transform.parent=hp_lose_org.transform.parent;
new_hp_lose.transform.localScale=hp_lose_org.transform.localScale;
new_hp_lose.transform.localPosition=hp_lose_org.transform.localPosition;
new_hp_lose.SetActive (true);
yield return  new WaitForSeconds(2);
Destroy (new_hp_lose);
}
/// <summary>
/// Ids 0–5 report hits and play the hit sound; id 6 reports a miss. Any other id changes neither
/// text nor sound, but still counts a shot and a hit and replays the tween.
/// </summary>
public virtual void  show_hit_report (int id){
if(player_data.hd!=null){
player_data.hd.all_hit++;
// Every call counts a shot and a hit up front; the miss branch takes the hit back, so a miss adds
// only a shot.
player_data.hd.all_fire++;
}
if(id==0){
hit_report_uilabel.text="HIT ENEMY FRONT ARMOR";
Camera.main.SendMessage("sound_con_hit",SendMessageOptions.DontRequireReceiver);
}else if(id==1){
hit_report_uilabel.text="HIT ENEMY RIGHT ARMOR";
Camera.main.SendMessage("sound_con_hit",SendMessageOptions.DontRequireReceiver);
}else if(id==2){
hit_report_uilabel.text="HIT ENEMY LEFT ARMOR";
Camera.main.SendMessage("sound_con_hit",SendMessageOptions.DontRequireReceiver);
}else if(id==3){
hit_report_uilabel.text="HIT ENEMY BACK ARMOR";
Camera.main.SendMessage("sound_con_hit",SendMessageOptions.DontRequireReceiver);
}else if(id==4){
hit_report_uilabel.text="HIT ENEMY TURRET ARMOR";
Camera.main.SendMessage("sound_con_hit",SendMessageOptions.DontRequireReceiver);
}else if(id==5){
hit_report_uilabel.text="HIT ENEMY CORE";
Camera.main.SendMessage("sound_con_hit",SendMessageOptions.DontRequireReceiver);
}else if(id==6){
hit_report_uilabel.text="MISS";
Camera.main.SendMessage("sound_con_miss",SendMessageOptions.DontRequireReceiver);
if(player_data.hd!=null)player_data.hd.all_hit--;
}
// Restarts the tween from its start so a quick second report replays in full.
hit_report_tween.ResetToBeginning();
hit_report_tween.PlayForward();
}
    public virtual void Main()
    {
        // First refresh after 0.5 s, then every 0.2 s; crosshair colour and armor readouts change
        // only at this rate.
        InvokeRepeating("refresh_state", 0.5f, 0.2f);
    }
}
