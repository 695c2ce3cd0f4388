/*
 * The wand screen's controller, a WandControl in tap mode. A press casts the chosen spell with the
 * chosen wand at its learned level; a success earns one experience point, and reaching the spell's
 * exp_max raises the level up to lv_max and opens the level-up popup. The new value goes to User,
 * which sends it to the server; the echo updates the info panel. The wand and spell lists choose
 * what is practised.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Control : WandControl
{
    public GameObject _WandList;
    public GameObject _MagicList;
    public GameObject _Info;

    public override void DoStart()
    {
        MoveControlMode(false);
        Main.instance.GAnalytics().LogScreen(SceneManager.GetActiveScene().name);
        UpdateSelectWand(Main.instance._User.cur_wand);
    }

    public override void DoButtonDown()
    {
        if (magic.IsSpell())
        {
            return;
        }

        User u = Main.instance._User;
        GameData.Learn ll = u.GetCurLearn();
        if (magic.Doom(u.cur_spell, ll.lv, true, null))
        {
            MagicDB.MagicEntry en = MagicDB.Get(u.cur_spell);
            GameData.Learn d = new GameData.Learn() { lv = ll.lv, exp = ll.exp + 1 };
            if (d.exp >= en.exp_max)
            {
                if (d.lv < en.lv_max)
                {
                    d.lv++;
                    d.exp = 0;
                    GameObject.Find("UITop").GetComponent<UITop>().OpenPopup();
                }
                else
                {
                    d.exp = en.exp_max;
                }
            }
            u.UpdateAndSaveLearn(d);
        }
    }

    public override void DoButtonUp()
    {
        magic.TryDestroyMagic();
    }

    public override void DoSpell(int cmd, int spell_id)
    {
    }

    public void BCSelectWand(int id)
    {
        if (Main.instance.IsOnline())
        {
            TCP.GetRemote().GetPacket().SendData("cs_update_wand", "\"wand\":" + id);
        }
        else
        {
            Main.instance._User.UpdateWand(id);
        }
        _WandList.SetActive(false);
    }

    public void BCSelectMagic(int id)
    {
        Main.instance._User.cur_spell = id;
        UpdateDisplayInfo();
        _MagicList.SetActive(false);
    }

    public void UpdateSelectWand(int id)
    {
        WandDB.WandEntry w = WandDB.Get(id);
        if (w == null)
        {
            return;
        }

        foreach (Transform child in control_wand.transform)
        {
            Destroy(child.gameObject);
        }

        // Named after the wand, not after this control, so GameObject.Find("Control") keeps
        // finding the controller.
        GameObject wand = MonoBehaviour.Instantiate(Resources.Load("Wand/" + w.name)) as GameObject;
        wand.name = w.name;
        wand.transform.SetParent(control_wand.transform);
        wand.transform.localPosition = Vector3.zero;
        wand.transform.localScale = Vector3.one;
        wand.transform.localRotation = Quaternion.identity;

        UpdateDisplayInfo();
    }

    public void UpdateDisplayInfo()
    {
        User u = Main.instance._User;
        MagicDB.MagicEntry en = MagicDB.Get(u.cur_spell);
        GameData.Learn ll = u.GetCurLearn();
        _Info.transform.Find("Name").GetComponent<Text>().text = en.name;
        _Info.transform.Find("Desc").GetComponent<Text>().text = en.desc;
        _Info.transform.Find("Level").GetComponent<Text>().text = "Lv " + ll.lv;
        _Info.transform.Find("Exp").GetComponent<Text>().text = "Exp " + ll.exp + "/" + en.exp_max;
    }

    public void DoWandList()
    {
        Toggle(_WandList);
    }

    public void DoMagicList()
    {
        Toggle(_MagicList);
    }

    public void DoInfo()
    {
        Toggle(_Info);
    }

    void Toggle(GameObject panel)
    {
        Main.instance.DoVibrateButton();

        bool open = !panel.activeSelf;
        // Other control UIs are closed only when a panel opens, before it is shown.
        if (open)
        {
            Main.instance.CloseAllControlUI();
        }
        panel.SetActive(open);

        if (open)
        {
            panel.transform.localScale = Vector3.zero;
            iTween.ScaleTo(panel, iTween.Hash("scale", Vector3.one, "EaseType", "EaseOutBack", "time", 0.25f));
        }
    }

    public void CloseUI()
    {
        _WandList.SetActive(false);
        _MagicList.SetActive(false);
    }

    public void InfoClose()
    {
        _Info.SetActive(false);
    }

    public void WandClear()
    {
        magic.TryDestroyMagic(true);
    }

    public override void OnDragBegin()
    {
    }

    public override void OnDrag()
    {
    }

    public override void OnDragEnd()
    {
    }
}
