/*
 * Shows reward tiers that unlock from player_data.hd.total_charged and records each claim. A
 * tier's claimed flag lives in PlayerPrefs under "event_reward" plus its array index.
 * event_get_reward saves the flag, redraws every tier, then sends the tier's reward amount to this
 * GameObject as ui_add_gold.
 */
using UnityEngine;

[System.Serializable]
public class event_collect{
	public int charge_need;
	public int reward_amount;
	public GameObject collect_button;
	public UILabel collect_state_uilabel;

}

public class event_con : MonoBehaviour {
	
	public event_collect[] event_collect;
	public UILabel charged_amount_uilabel;
	
	public virtual void Start () {
		event_refresh_reward();
	}

	public  virtual void event_refresh_reward(){
		int total_charged = player_data.hd.total_charged;
		for(int i=0;i<event_collect.Length;i++)
		if(event_collect[i].charge_need <= total_charged)
		if(PlayerPrefs.GetInt("event_reward"+i) !=0 ){
			event_collect[i].collect_button.SetActive(false);
			event_collect[i].collect_state_uilabel.text = "COLLECTED";
			}else{
				event_collect[i].collect_button.SetActive(true);
				event_collect[i].collect_state_uilabel.text = "AVAILABEL";}
				else{
					event_collect[i].collect_button.SetActive(false);
					event_collect[i].collect_state_uilabel.text = "NOT AVAILABEL";
				}
		charged_amount_uilabel.text = total_charged +" $";
	}

	/// <summary>
	/// Refresh runs before the reward is sent, so the buttons reflect whatever save_get_rewards
	/// stored. The reward is gold, credited by main_ui.
	/// </summary>
	public  virtual void event_get_reward(int id){
		 save_get_rewards(id);
		 event_refresh_reward();
		 gameObject.SendMessage("ui_add_gold",event_collect[id].reward_amount,SendMessageOptions.DontRequireReceiver);
	}

	public  virtual void save_get_rewards(int id){
		PlayerPrefs.SetInt("event_reward"+id, 1);
	}

}
