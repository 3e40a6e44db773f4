/*
 * Fetches an ad list from a web service, picks one ad by weight and downloads its picture. The
 * picture is shown on a plane while UI input is off, and a click opens the ad's link or closes it.
 * Static fields keep the parsed list, cached textures, shown indices and last show time across
 * instances of the component, so a later instance reuses them instead of downloading again. Start
 * either reuses the static list or runs download_ad, which chains to get_next_show_ad_id and
 * download_ad_tex. check_show_ad, scheduled by Main, shows the ad only in a short window after
 * Start and only with a wide enough picture.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[Serializable]
public class ad_all
{
    public ad_info[] ad_info;
    /// <summary>
    /// Minimum seconds between two shows.
    /// </summary>
    public float time_space;
}
[Serializable]
public class ad_info
{
    public string id;
    public string url;
    public string platform;
    public string pic;
    public string[] tag;
    /// <summary>
    /// Relative chance in the weighted pick. Ads with only_first set to 1 are weighted only while
    /// no ad has yet been shown.
    /// </summary>
    public float weight;
    public int showed_time;
    public int only_first;
}
[Serializable]
public class meldano : MonoBehaviour
{
    public string game_id;
    public UICamera uicamera;
    public GameObject ad_plane;
    public GameObject close_button;
    public bool in_show;
    public string meldano_url;
    public float start_time;
    public bool showed;
    public Texture2D ad_tex;
    /// <summary>
    /// Index into ad_info of the chosen ad. 99 means no pick yet.
    /// </summary>
    public int cur_ad_id;
    public string game_platform;
    public ad_all ad_info_cache_watch;
    public int[] showed_ad_id_watch;
    [NonSerialized]
    public static ad_all ad_info_cache;
    [NonSerialized]
    public static int[] showed_ad_id;
    [NonSerialized]
    public static float last_show_time;
    [NonSerialized]
    public static Texture2D[] tex_cache;
    [NonSerialized]
    public static bool not_first_lunch;
    public meldano()
    {
        game_id = "w2tank";
    }
    public void Start()
    {
        meldano_url = "http://ads.example/adservice/ad.php";
        start_time = Time.time;
        showed = false;
        StartCoroutine_Auto(mark_lunch());
        uicamera = UnityEngine.Object.FindObjectOfType<UICamera>();
        ad_tex = null;
        // The editor and the Windows player request Android ads. Any other platform keeps the
        // serialized value.
        if (Application.platform == RuntimePlatform.Android)
        {
            game_platform = "android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            game_platform = "ios";
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            game_platform = "android";
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            game_platform = "android";
        }
        if (showed_ad_id == null)
        {
            showed_ad_id = new int[1];
            showed_ad_id[0] = 99;
        }
        if (showed_ad_id != null)
        {
            showed_ad_id_watch = showed_ad_id;
        }
        // A cached but empty list leads to neither a pick nor a download.
        if (ad_info_cache != null)
        {
            if (ad_info_cache.ad_info.Length > 0)
            {
                ad_info_cache_watch = ad_info_cache;
                get_next_show_ad_id();
                StartCoroutine_Auto(download_ad_tex());
            }
        }
        else
        {
            StartCoroutine_Auto(download_ad());
        }
    }
    public IEnumerator mark_lunch()
    {
        yield return new WaitForSeconds(6f);
        not_first_lunch=true;
    }
    public void check_show_ad()
    {
        // 200 seconds is the spacing used when no list is cached.
        float time_space = 200f;
        if (ad_info_cache != null)
        {
            time_space = ad_info_cache.time_space;
        }
        // Before not_first_lunch is set, an ad may show within 6 seconds of Start, afterwards only
        // within 3. Example: an instance started at t=100 with the flag set passes only checks up
        // to t=103.
        if ((Time.time - start_time <= 3 && not_first_lunch)
             || (!not_first_lunch && Time.time - start_time <= 6))
        {
            // Example: with a spacing of 200 and a last show at 50, the next show is allowed after
            // t=250.
            if (Time.time - last_show_time > time_space || last_show_time == 0)
            {
                if (!showed && ad_tex && ad_info_cache != null)
                {
                    // A picture narrower than 700 pixels is not shown; instead the picture fetch
                    // is started again.
                    if (ad_tex.width >= 700)
                    {
                        last_show_time = Time.time;
                        show_ad();
                    }
                    else
                    {
                        StartCoroutine_Auto(download_ad_tex());
                    }
                }
            }
        }
    }
    public IEnumerator download_ad()
    {
        WWWForm form = new WWWForm();
        form.AddField("game_id", game_id);
        form.AddField("platform", game_platform);
        WWW www = new WWW(meldano_url, form);
        yield return www;
        // On any error the static list stays null, so the next Start requests again.
        if (string.IsNullOrEmpty(www.error))
        {
            print(www.text);
            ad_all ads = JsonUtility.FromJson<ad_all>(www.text);
            if (ads != null && ads.ad_info.Length > 0)
            {
                ad_info_cache_watch = ads;
                ad_info_cache = ads;
                get_next_show_ad_id();
                // The texture cache is sized to match the new list.
                tex_cache=new Texture2D[ad_info_cache.ad_info.Length];
                StartCoroutine_Auto(download_ad_tex());
            }
        }
    }
    /// <summary>
    /// Walks the cumulative weight shares and picks the first ad whose share reaches the random
    /// roll, skipping ads already shown. Example: weights 1 and 3 with a roll of 0.6 give shares
    /// 0.25 and 1.0, so index 1 wins unless already shown. If nothing qualifies, any index is drawn
    /// uniformly, even one already shown.
    /// </summary>
    public void get_next_show_ad_id()
    {
        cur_ad_id = 99;
        float rand = UnityEngine.Random.value;
        if (ad_info_cache != null)
        {
            float total_weight = 0f;
            float weight_sum = 0f;
            if (last_show_time == 0)
            {
                for (int i = 0; i < ad_info_cache.ad_info.Length; ++i)
                {
                    total_weight += ad_info_cache.ad_info[i].weight;
                }
                for (int i = 0; i < ad_info_cache.ad_info.Length; ++i)
                {
                    weight_sum += ad_info_cache.ad_info[i].weight;
                    if (!(rand > weight_sum / total_weight) && !RuntimeServices.op_Member(i, showed_ad_id))
                    {
                        cur_ad_id = i;
                        break;
                    }
                }
                if (cur_ad_id == 99)
                {
                    cur_ad_id = UnityEngine.Random.Range(0, ad_info_cache.ad_info.Length);
                }
            }
            else
            {
                // After a show, only ads with only_first 0 count toward the total and the walk.
                for (int i = 0; i < ad_info_cache.ad_info.Length; ++i)
                {
                    if (ad_info_cache.ad_info[i].only_first == 0)
                    {
                        total_weight += ad_info_cache.ad_info[i].weight;
                    }
                }
                for (int i = 0; i < ad_info_cache.ad_info.Length; ++i)
                {
                    if (ad_info_cache.ad_info[i].only_first == 0)
                    {
                        weight_sum += ad_info_cache.ad_info[i].weight;
                        if (!(rand > weight_sum / total_weight) && !RuntimeServices.op_Member(i, showed_ad_id))
                        {
                            cur_ad_id = i;
                            break;
                        }
                    }
                }
                if (cur_ad_id == 99)
                {
                    cur_ad_id = UnityEngine.Random.Range(0, ad_info_cache.ad_info.Length);
                    // The uniform fallback is rerolled up to three times to avoid only_first ads,
                    // but the last roll may still land on one.
                    if (ad_info_cache.ad_info[cur_ad_id].only_first == 1)
                    {
                        cur_ad_id = UnityEngine.Random.Range(0, ad_info_cache.ad_info.Length);
                    }
                    if (ad_info_cache.ad_info[cur_ad_id].only_first == 1)
                    {
                        cur_ad_id = UnityEngine.Random.Range(0, ad_info_cache.ad_info.Length);
                    }
                    if (ad_info_cache.ad_info[cur_ad_id].only_first == 1)
                    {
                        cur_ad_id = UnityEngine.Random.Range(0, ad_info_cache.ad_info.Length);
                    }
                }
            }
        }
    }
    public IEnumerator download_ad_tex()
    {
        // The picture is downloaded only when its cache slot is empty; otherwise the cached
        // texture is reused.
        if (ad_info_cache.ad_info != null && !tex_cache[cur_ad_id]){
            WWW www = new WWW(ad_info_cache.ad_info[cur_ad_id].pic);
            yield return www;
            Texture2D tex = www.texture;
            // Only pictures wider than 760 pixels are kept. A failed or narrow download leaves
            // ad_tex as it was.
            if (string.IsNullOrEmpty(www.error) && tex
                && tex.width > 760){
                    ad_tex = tex;
                    tex_cache[cur_ad_id]=ad_tex;
            }
        }else if (tex_cache[cur_ad_id])
        {
            ad_tex = tex_cache[cur_ad_id];
            print("use cache tex!");
        }
    }
    public void show_ad()
    {
        ad_plane.GetComponent<Renderer>().material.mainTexture=ad_tex;
        if (uicamera)
        {
            // The UICamera is disabled while the ad is up, so UI elements under it stop reacting.
            uicamera.enabled=false;
        }
        ad_plane.SetActive(true);
        in_show = true;
        showed = true;
        if (!RuntimeServices.op_Member(cur_ad_id, showed_ad_id))
        {
            // The index is appended by copying into a UnityScript Array and converting back to
            // int[].
            UnityScript.Lang.Array shown = new UnityScript.Lang.Array(showed_ad_id);
            shown.Add(cur_ad_id);
            showed_ad_id=shown.ToBuiltin(typeof(int)) as int[];
        }
        // Counts the show in the cached ad entry.
        ad_info_cache.ad_info[cur_ad_id].showed_time=ad_info_cache.ad_info[cur_ad_id].showed_time + 1;
    }
    public void open_ad()
    {
        Application.OpenURL(ad_info_cache.ad_info[cur_ad_id].url);
        // After opening the link the ad is closed, so UI input comes back.
        close_ad();
    }
    public void close_ad()
    {
        if (uicamera)
        {
            uicamera.enabled=true;
        }
        in_show = false;
        ad_plane.SetActive(false);
    }
    public void Update()
    {
        if (in_show && Input.GetMouseButtonUp(0))
        {
            // Casts from this object's Camera up to 100 units. The plane and close button need
            // colliders to be hit.
            Ray ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100))
            {
                if (hit.collider.gameObject == ad_plane)
                {
                    open_ad();
                }
                else if (hit.collider.gameObject == close_button)
                {
                    close_ad();
                }
            }
        }
    }
    public void Main()
    {
        // check_show_ad first runs 1 second later, then every half second.
        InvokeRepeating("check_show_ad", 1f, 0.5f);
    }
}
