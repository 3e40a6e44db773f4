/*
 * Drives a tank rigidbody on its wheel colliders from move_dir, turns the turret and gun toward
 * aim_pos, and fires instant raycast shots whose damage and effects are delayed to match shell
 * travel. move_dir is written by another component and cleared at the end of each Update, so it
 * must be set every frame or the wheels brake. LateUpdate measures how far the turret and gun
 * still have to turn and turns that into cur_aim_acc, which tank_fire uses to widen the shot
 * spread. tank_dead clears can_control, which stops driving, aiming and firing.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// This class is responsible for player tank's control
/// </summary>
[System.Serializable]
public class tank_con : MonoBehaviour
{
    public float max_speed = 10;

    public float aim_speed = 200;

    public float rot_speed = 0.5f;

    public float gun_length = 2;

    public bool can_control;

    public GameObject paodan;
    public Transform turret;
    public Transform gun;
    public WheelCollider[] wheel_l;
    public WheelCollider[] wheel_r;

    public float motorforce = 15000;
    public float rotforce = 5;
    public float aim_value = 1; // aiming bias multiplier

    public Vector3 move_dir;

    public ani_con ani_con;
    public float physic_speed;

    public Vector3 aim_pos;
    public Vector3 cur_aim_pos;
    public LayerMask ray_layer;
    public GameObject aimed_obj;

    public data_con data_con;
    public float last_fire_time;
    public bool turret_dead;
    public string enemy_tag;

    public Vector3 gun_dir;
    public float cur_aim_acc;
    public float cur_aim_length;
    public effect_manager effect_manager;
    public mark_con mark_con;
    public state_con state_con;

    public float paoguan_length = 2;

    public void Awake()
    {
        // get the components we will need in later update call
        ani_con = GetComponent<ani_con>();
        data_con = GetComponent<data_con>();
    }

    public void Start()
    {
        // centerOfMass is in local space, so zeroing y puts the mass centre at the height of the
        // tank's origin.
        Vector3 center_of_mass = GetComponent<Rigidbody>().centerOfMass;
        center_of_mass.y = 0;
        GetComponent<Rigidbody>().centerOfMass = center_of_mass;

        // Aim 100 units straight ahead at start so the turret and gun do not swing before an aim
        // point is given.
        aim_pos = transform.forward * 100 + transform.position;

        effect_manager = UnityEngine.Object.FindObjectOfType<effect_manager>();
        // A start value of -10 lets the first shot pass the cooldown check as long as main_gun_cd
        // is under 10 seconds plus the time already played.
        last_fire_time = -10;
        state_con = GetComponent<state_con>();
    }

    public void data_ready()
    {
        // Copies tuning values into the public fields, though the driving and aiming code reads
        // data_con directly.
        max_speed = data_con.max_speed;
        aim_speed = data_con.aim_speed;
        rot_speed = data_con.rot_speed;
    }

    public void Update()
    {
        WheelCollider wheel;
        int i;

        if (can_control == true)
        {
            // Speed is signed: positive when the velocity has a forward component, negative or
            // zero otherwise.
            if (Vector3.Dot(transform.forward, GetComponent<Rigidbody>().velocity) > 0)
            {
                physic_speed = GetComponent<Rigidbody>().velocity.magnitude;
            }
            else
            {
                physic_speed = -GetComponent<Rigidbody>().velocity.magnitude;
            }

            i = 0;
            while (i < wheel_l.Length)
            {
                wheel = wheel_l[i];
                if (move_dir != Vector3.zero)
                {
                    // Left wheels take z + x and right wheels z − x, so steering drives the two
                    // sides in opposite directions. Torque falls linearly with speed: with
                    // motorforce 15000, z = 1, x = 0, speed 5 and max_speed 10, torque is 15000 ×
                    // 0.5 = 7500, and it reaches 0 at max_speed.
                    wheel.motorTorque = (move_dir.z + move_dir.x) * motorforce * (1 - Mathf.Abs(physic_speed) / data_con.max_speed);
                    wheel.brakeTorque = 0;
                    // Drag eases toward 1 while driving and toward 5 while idle; because this sits
                    // in the left-wheel loop, it is applied once per left wheel each frame.
                    GetComponent<Rigidbody>().drag = Mathf.Lerp(GetComponent<Rigidbody>().drag, 1, Time.deltaTime * 2);
                }
                else
                {
                    wheel.motorTorque = 0;
                    // With no input, every wheel gets no motor torque and brakes at 500.
                    wheel.brakeTorque = 500;
                    GetComponent<Rigidbody>().drag = Mathf.Lerp(GetComponent<Rigidbody>().drag, 5, Time.deltaTime * 2);
                }
                i++;
            }

            i = 0;
            while (i < wheel_r.Length)
            {
                wheel = wheel_r[i];
                if (move_dir != Vector3.zero)
                {
                    wheel.motorTorque = (move_dir.z - move_dir.x) * motorforce * (1 - Mathf.Abs(physic_speed) / data_con.max_speed);
                    wheel.brakeTorque = 0;
                }
                else
                {
                    wheel.motorTorque = 0;
                    wheel.brakeTorque = 500;
                }
                i++;
            }

            rotate_tank();


            // send the control data to animation controller
            if (ani_con)
            {
                ani_con.rt_speed = physic_speed;
                ani_con.rt_steer = move_dir.x;
            }

            // Clear the input so the tank stops driving unless move_dir is set again next frame.
            move_dir = Vector3.zero;

        }

    }
    
	public void rotate_tank()
	{
        // Turning gain shrinks as the body spins faster: rot_speed 50 gives 0.5, and a current
        // spin of 0.2 leaves 0.3. Beyond 0.5 the term turns negative.
        float _rot_speed = data_con.rot_speed / 100 - GetComponent<Rigidbody>().angularVelocity.magnitude;

        GetComponent<Rigidbody>().AddRelativeTorque(Vector3.up * move_dir.x * _rot_speed * Time.deltaTime * rotforce, ForceMode.VelocityChange);
		// Spin above 1 rad/s is cut to a fifth at once and angular drag is raised toward 11;
		// otherwise angular drag eases back toward 1.
		if (GetComponent<Rigidbody>().angularVelocity.magnitude > 1)
		{
			GetComponent<Rigidbody>().angularVelocity = GetComponent<Rigidbody>().angularVelocity * 0.2f;
			GetComponent<Rigidbody>().angularDrag = Mathf.Lerp(GetComponent<Rigidbody>().angularDrag, 11, Time.deltaTime * 3);
			
		}
		else
		{
			GetComponent<Rigidbody>().angularDrag = Mathf.Lerp(GetComponent<Rigidbody>().angularDrag, 1, Time.deltaTime * 3);
		}
		// Speed above 1.3 × max_speed is scaled by 0.8 on each call until it drops back.
		if (GetComponent<Rigidbody>().velocity.magnitude > data_con.max_speed * 1.3f)
		{
			GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity * 0.8f;
		}
	}

    public void LateUpdate()
    {
        Vector3 _aim_axis;
        RaycastHit _hit;
        if (can_control == true && turret_dead == false)
        {
            // Sum of how far the turret and gun still have to turn this frame; it drives the
            // accuracy value below.
            cur_aim_length = 0;

            // rotate turret
            if (turret)
            {
                // The aim direction in the turret's local space gives its x part as the sideways
                // error, clamped to ±0.1 and applied as a turn about local z. A far-off target
                // therefore turns at 0.1 × aim_speed degrees per second (20 with aim_speed 200),
                // and small errors turn proportionally slower.
                _aim_axis = turret.InverseTransformDirection((aim_pos - turret.transform.position).normalized).normalized;
                _aim_axis.x = Mathf.Clamp(_aim_axis.x, -0.1f, 0.1f);
                turret.Rotate(new Vector3(0f, 0f, _aim_axis.x) * data_con.aim_speed * Time.deltaTime);
                cur_aim_length = cur_aim_length + Mathf.Abs(_aim_axis.x);
            }

// rotate gun
if (gun)
{
    // Same scheme for the gun: the local y error, clamped to ±0.1, pitches the gun about its local
    // x axis.
    _aim_axis = gun.InverseTransformDirection((aim_pos - gun.transform.position).normalized).normalized;
    _aim_axis.y = Mathf.Clamp(_aim_axis.y, -0.1f, 0.1f);
    gun.Rotate(new Vector3(-_aim_axis.y, 0f, 0f) * data_con.aim_speed * Time.deltaTime);

    // Any local pitch angle reading below 70 degrees is set to 70.
    if (gun.localEulerAngles.x < 70)
    {
        Vector3 gunEuler = gun.localEulerAngles;
        gunEuler.x = 70;
        gun.localEulerAngles = gunEuler;
    }

    cur_aim_length += Mathf.Abs(_aim_axis.y);
}

        }
        // raycast
        if (can_control == true)
        {
            // With no hit, the aim point is 800 units along the gun; the ray starts paoguan_length
            // ahead of the gun's origin and only tests ray_layer.
            cur_aim_pos = gun.transform.position + gun.transform.forward * 800;
            _hit = new RaycastHit();
            if (Physics.Raycast(gun.transform.position + gun.transform.forward * paoguan_length, gun.transform.forward, out _hit, 800, ray_layer))
            {
                cur_aim_pos = _hit.point;
                aimed_obj = _hit.collider.transform.gameObject;
            }
            else
            {
                aimed_obj = null;
            }

            // While the turret or gun still moves by more than 0.03, cur_aim_acc eases toward
            // main_gun_acc_time. Once they settle, it drops by one per second to zero, narrowing
            // the spread.
            if (cur_aim_length > 0.03f)
            {
                cur_aim_acc = Mathf.Lerp(cur_aim_acc, data_con.main_gun_acc_time, Time.deltaTime * 3);
            }
            else
            {
                cur_aim_acc = cur_aim_acc - Time.deltaTime;
                if (cur_aim_acc < 0) cur_aim_acc = 0;
            }

            // 如果挂载了 mark_con 就更新瞄准点（安全检查）
            if (mark_con)
            {
                // Passes the aim point and accuracy to the aiming marker when one is attached.
                mark_con.gun_aim_pos = cur_aim_pos;
                mark_con.cur_aim_acc = cur_aim_acc;
            }
        }
    }

    public void tank_fire(bool ismine)
    {

        // Fires only when more than main_gun_cd seconds have passed since the last shot, control
        // is enabled and a gun is assigned.
        if (last_fire_time < Time.time - data_con.main_gun_cd && can_control == true && gun)
        {
            // Targets carry the opposite side's tag: a "Player" tank hits "enemy" objects, and any
            // other tank hits "Player".
            if (transform.tag == "Player")
            {
                enemy_tag = "enemy";
            }
            else
            {
                enemy_tag = "Player";
            }

            // The target point lies 50 units beyond the muzzle, shifted in the gun's right/up
            // plane by up to ±2.1 per axis times main_gun_acc_bias × (1 + cur_aim_acc) ×
            // aim_value. With bias 0.1, cur_aim_acc 1 and aim_value 1, the shift is up to ±0.42
            // per axis.
            Vector3 _tar_pos = gun.transform.position + gun.transform.forward * paoguan_length
                + gun.transform.forward * 50
                    + ((gun.transform.right * Random.Range(-2.1f, 2.1f) + gun.transform.up * Random.Range(-2.1f, 2.1f)) * data_con.main_gun_acc_bias * (1 + cur_aim_acc) * aim_value);

            gun_dir = (_tar_pos - (gun.transform.position + gun.transform.forward * paoguan_length)).normalized;
            float hit_dis = 800;

            var _hit = new RaycastHit();
            var _damage = new tank_damage_c();
            // hit_dis / 800 serves as a delay in seconds for every hit result: a hit at 400 units
            // lands 0.5 s later, and a miss keeps 800 and waits 1 s.
            if (Physics.Raycast(gun.transform.position + gun.transform.forward * paoguan_length, gun_dir, out _hit, 800, ray_layer))
            {
                hit_dis = _hit.distance;
                // _tank stays this tank unless an enemy is hit, which later makes hit_effect
                // choose the ground effect.
                GameObject _tank = gameObject;
                // _hit.transform belongs to the rigidbody owning the hit collider, while
                // _hit.collider.transform is the struck part, whose armor tag picks pos_type 0 to
                // 5. Damage is sent only for enemy-tagged hits when ismine is true.
                if (_hit.transform.tag == enemy_tag && ismine != false)
                {
                    _tank = _hit.transform.gameObject;
                    _damage.damage = data_con.main_gun_damage;
                    if (_hit.collider.transform.tag == "armor_f")
                    {
                        _damage.pos_type = 0;
                    }
                    else if (_hit.collider.transform.tag == "armor_r")
                    {
                        _damage.pos_type = 1;
                    }
                    else if (_hit.collider.transform.tag == "armor_l")
                    {
                        _damage.pos_type = 2;
                    }
                    else if (_hit.collider.transform.tag == "armor_a")
                    {
                        _damage.pos_type = 3;
                    }
                    else if (_hit.collider.transform.tag == "armor_t")
                    {
                        _damage.pos_type = 4;
                    }
                    else if (_hit.collider.transform.tag == "armor_c")
                    {
                        _damage.pos_type = 5;
                    }
                    StartCoroutine(enemy_damage(_hit.transform.gameObject, _damage, hit_dis / 800));
                }
                else if (_hit.transform.tag == "tree")
                {
                    // Trees, other hits and misses all report pos_type 6.
                    _damage.pos_type = 6;
                    StartCoroutine(tree_damage(_hit.transform.gameObject, _hit.point, hit_dis / 800));
                }
                else
                {
                    _damage.pos_type = 6;
                }

                StartCoroutine(hit_effect(_hit.point, _hit.normal, hit_dis / 800, _tank));
            }
            else
            {
                _damage.pos_type = 6;
            }
            // The hit report arrives 0.3 s after the shell's arrival delay.
            StartCoroutine(do_hit_report(_damage, hit_dis / 800 + 0.3f));
            effect_manager.do_tank_fire_effect(gun.transform.position + gun.transform.forward * gun_length, gun_dir);

            GameObject shell = (GameObject)Instantiate(paodan, gun.position + gun.forward, gun.rotation);
            shell.transform.forward = gun_dir;
            paodan_con _paodan_con = shell.GetComponent<paodan_con>();
            // The visible shell lives exactly as long as the hit delay, so it vanishes when damage
            // and effects fire.
            _paodan_con.lifetime = hit_dis / 800;
            shell.SetActive(true);

            // Recoil is an acceleration of 20 pointing from aim_pos back toward the gun, applied 4
            // units ahead of the gun so it also tips the body.
            GetComponent<Rigidbody>().AddForceAtPosition((gun.transform.position - aim_pos).normalized * 20, gun.position + gun.forward * 4, ForceMode.Acceleration);
            last_fire_time = Time.time;
            // Right after a shot the spread term is raised to main_gun_acc_time, so a quick
            // follow-up shot is less precise.
            cur_aim_acc = data_con.main_gun_acc_time;
            // reload
            if (mark_con)
            {
                StartCoroutine(mark_con.fired_reload(data_con.main_gun_cd));
            }
        }
        else
        {
            // A blocked shot plays the reloading sound only on a tank with mark_con; the camera
            // message needs no receiver.
            if (mark_con)
            {
                Camera.main.SendMessage("sound_con_reloading", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public IEnumerator do_hit_report(tank_damage_c damage_in, float time_in)
    {
        yield return new WaitForSeconds(time_in);
        if (mark_con)
        {
            mark_con.show_hit_report(damage_in.pos_type);
        }
    }

    public IEnumerator enemy_damage(GameObject enemy_in, tank_damage_c damage_in, float time_in)
    {
        yield return new WaitForSeconds(time_in);
        // Damage is delivered by message, so targets without a get_damage handler ignore it; the
        // HP popup shows the damage truncated to an int.
        enemy_in.SendMessage("get_damage", damage_in, SendMessageOptions.DontRequireReceiver);
        if (mark_con)
        {
            StartCoroutine(mark_con.show_hp_lose((int)damage_in.damage));
        }
    }
    public IEnumerator tree_damage(GameObject tree_in, Vector3 pos_in, float time_in)
    {
        yield return new WaitForSeconds(time_in);
        effect_manager.tree_go_down(tree_in, transform);
    }

    public IEnumerator hit_effect(Vector3 pos, Vector3 dir, float time_in, GameObject tank_in)
    {
        yield return new WaitForSeconds(time_in);
        // A hit recorded against this tank's own object means no enemy was struck, so the ground
        // effect is used.
        if (tank_in != gameObject)
        {
            effect_manager.do_hit_tank_effect(pos, dir, tank_in);
        }
        else
        {
            effect_manager.do_hit_ground_effect(pos, dir);
        }
    }

    public void turret_broken()
    {
        // Only the turning stops; the aim raycast in LateUpdate keeps running.
        turret_dead = true;
    }

    public void tank_dead()
    {
        // Clearing can_control stops Update, LateUpdate and tank_fire. The body is then stopped,
        // its wheels are freed of torque and brake, it is made kinematic, and the turret and gun
        // are hidden.
        can_control = false;
        GetComponent<Rigidbody>().drag = 1;
        GetComponent<Rigidbody>().angularDrag = 1;
        GetComponent<Rigidbody>().mass = 500;
        GetComponent<Rigidbody>().velocity = Vector3.zero;

        WheelCollider wheel;
        int i;
        i = 0;
        while (i < wheel_l.Length)
        {
            wheel = wheel_l[i];
            wheel.motorTorque = 0;
            wheel.brakeTorque = 0;
            i++;
        }

        i = 0;
        while (i < wheel_r.Length)
        {
            wheel = wheel_r[i];
            wheel.motorTorque = 0;
            wheel.brakeTorque = 0;
            i++;
        }
        GetComponent<Rigidbody>().isKinematic = true;
        if (turret) turret.gameObject.SetActive(false);
        if (gun) gun.gameObject.SetActive(false);
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Any new collision zeroes linear and angular velocity, halting the tank on contact.
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }
}
