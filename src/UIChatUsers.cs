/*
 * Shows one row per chat user while the panel is open, cloning each row from a hidden template.
 * OnOpen builds rows from Main.instance.name_info, and DoAdd, DoRemove and DoUpdate then change
 * single rows. OnCloseComplete destroys every row. Each row is named with its user_id, which is
 * how DoRemove and DoUpdate find it. Clicking a row asks the server for that user's info.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIChatUsers : MonoBehaviour {
	[SerializeField] private GameObject _Template;
    private bool _IsOpen;
    private List<GameObject> _Object = new List<GameObject>();

    protected void Start() {
        // The template stays hidden so it never shows as a row; only its clones are switched on in
        // Draw.
        _Template.SetActive(false);
    }

    public void OnOpen() {
        _IsOpen = true;
        Build();
    }

    public bool IsOpen() {
        return _IsOpen;
    }

    public void OnCloseComplete() {
        // Destroy is deferred to the end of the frame, but the list is cleared at once, so later
        // lookups no longer see these rows.
        for (int i=0;i< _Object.Count; ++i) {
            Destroy(_Object[i]);
        }
        _Object.Clear();
        _IsOpen = false;
    }

    private void Build() {
        List<NameInfo> info = Main.instance.name_info;
        for(int i =0;i<info.Count; ++i) {
            Draw(info[i]);
        }
    }

    public void DoAdd(NameInfo info) {
        Draw(info);
    }

    public void DoRemove(int user_id) {
        for (int i =0;i< _Object.Count; ++i) {
            // Every entry was named by Draw with the user's id, so parsing the name recovers it;
            // only the first matching row is touched.
            int id = int.Parse(_Object[i].name);
            if (user_id == id) {
                GameObject obj = _Object[i];
                // The row leaves the list before it is destroyed, and the break stops the search
                // after one removal.
                _Object.RemoveAt(i);

                if (obj != null) {
                    Destroy(obj);
                }
                break;
            }
        }
    }

    public void DoUpdate(NameInfo info) {
        for(int i =0;i< _Object.Count; ++i) {
            int id = int.Parse(_Object[i].name);
            if (info.user_id == id) {
                GameObject obj = _Object[i];
                Text txt_name = obj.transform.Find("Name").GetComponent<Text>();
                txt_name.text = info.name;

                Image img_rank = obj.transform.Find("Rank").GetComponent<Image>();
                img_rank.sprite = Resources.Load<Sprite>("Rank/" + Main.instance.RankMapString(info.reputation));
                break;
            }
        }
    }

    private void Draw(NameInfo info) {
        // Cloning under the template's parent puts the row in the same layout container.
        GameObject obj = GameObject.Instantiate(_Template, _Template.transform.parent);
        obj.name = info.user_id.ToString();

        GameObject bg = obj.transform.Find("BG").gameObject;
        // The highlight background is shown only on the local player's own row.
        bg.SetActive(Main.instance._User._Data.user_id == info.user_id);

        Text txt_name = obj.transform.Find("Name").GetComponent<Text>();
        txt_name.text = info.name;

        Image img_rank = obj.transform.Find("Rank").GetComponent<Image>();
        img_rank.sprite = Resources.Load<Sprite>("Rank/" + Main.instance.RankMapString(info.reputation));


        Button btn = obj.GetComponent<Button>();
        btn.onClick.AddListener(()=> {
            Main.instance.DoVibrateButton();
            Remote remote = TCP.GetRemote();
            if (remote != null) {
                // The payload is a JSON fragment without braces; user_id 42 gives "user_id":42.
                string data = string.Format("\"user_id\":{0}", info.user_id);
                remote.GetPacket().SendData("cs_user_info", data);
            }
        });

        obj.SetActive(true);
        _Object.Add(obj);
    }
}
