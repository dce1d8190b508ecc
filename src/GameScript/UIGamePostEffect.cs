/*
 * Plays full-screen mission banners, floating item-drop labels and a turret lock-on marker on the
 * UI layer. Each banner method loads its prefab on first use if none is assigned. ShowPostEffect
 * then clones it at a fixed placement and destroys the clone after five seconds. Item drops come
 * from a pool of three panels built in Start: ShowItemDrop takes one out, and WaitForHideItemDrop
 * animates it and puts it back.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGamePostEffect : MonoBehaviour {
    /// <summary>
    /// Shared banner placement: z of -40, scale of 50 by 50, turned 180 degrees about Y. The turret
    /// marker reuses the z and the rotation with 0.4 of this scale, giving 20 by 20 by 0.4.
    /// </summary>
    private static Vector3 postPos = new Vector3(0, 0, -40);
    private static Vector3 postScale = new Vector3(50, 50, 1);
    private static Quaternion postQuat = Quaternion.Euler(new Vector3(0, 180.0f, 0));

    public GameObject effMissionStart;
    public GameObject effMissionSuccess;
    public GameObject effMissionFailed;
    public GameObject effWarning;
    public GameObject effLevelUp;
    public GameObject effTargetTurret;

    public GameObject panelItemDrop;
    public GameObject[] iconItemDrop;
    public TextMesh textMoneyInc;
    public TextMesh textMoneyDec;
    public ExtSoundManager soundManager;

    Transform target;
    /// <summary>
    /// Holds the idle drop panels. A panel is removed while its animation runs and added back at
    /// the end, so no more than three drops show at once.
    /// </summary>
    List<ItemDropEffect> effItemDrop = new List<ItemDropEffect>();

    public class ItemDropEffect {
        public ItemDropType type = ItemDropType.gold;
        public GameObject panel;
        public GameObject[] icon;
        public TextMesh textMoneyInc;
        public TextMesh textMoneyDec;
    }

    public enum ItemDropType {
        cash,
        gold,
        bullet_shotgun,
        bullet_rifle,
        medic,
        max
    }

    /// <summary>
    /// Builds the three pool entries. Entry 0 is the panel placed in the scene. Entries 1 and 2 are
    /// clones under the same parent, and their parts are found by the child names Icon 0, Icon 1
    /// and so on, Text MoneyInc and Text MoneyDec, so the panel must keep those names.
    /// </summary>
    void Start() {
        for (int k = 0; k < 3; k++) {
            ItemDropEffect item = new ItemDropEffect();

            if (k == 0) {
                item.panel = panelItemDrop;
                item.icon = new GameObject[iconItemDrop.Length];
                for (int i = 0; i < iconItemDrop.Length; i++)
                    item.icon[i] = iconItemDrop[i];
                item.textMoneyInc = textMoneyInc;
                item.textMoneyDec = textMoneyDec;
            }
            else {
                item.panel = Instantiate(panelItemDrop) as GameObject;
                item.panel.transform.parent = panelItemDrop.transform.parent;
                item.icon = new GameObject[iconItemDrop.Length];
                for (int i = 0; i < iconItemDrop.Length; i++)
                    item.icon[i] = item.panel.transform.FindChild("Icon " + i).gameObject;
                item.textMoneyInc = item.panel.transform.FindChild("Text MoneyInc").GetComponent<TextMesh>();
                item.textMoneyDec = item.panel.transform.FindChild("Text MoneyDec").GetComponent<TextMesh>();
            }

            // Reading renderer.material gives the renderer its own material copy. Storing that
            // copy as sharedMaterial lets the fade change sharedMaterial.color for this entry
            // alone.
            Material mat = null;
            for (int i = 0; i < item.icon.Length; i++) {
                mat = item.icon[i].renderer.material;
                item.icon[i].renderer.sharedMaterial = mat;
            }

            mat = item.textMoneyInc.renderer.material;
            item.textMoneyInc.renderer.sharedMaterial = mat;
            mat = item.textMoneyDec.renderer.material;
            item.textMoneyDec.renderer.sharedMaterial = mat;

            item.panel.SetActiveRecursively(false);

            effItemDrop.Add(item);
        }
    }

    public void ShowMissionStart() {
        if (effMissionStart == null)
            effMissionStart = ResourceManager.Load("Effect/prefab", "fab_post_start", typeof(GameObject)) as GameObject;
        ShowPostEffect(effMissionStart);

        soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_missionstart, Vector3.zero);
    }

    public void ShowMissionSuccess() {
        if (effMissionSuccess == null)
            effMissionSuccess = ResourceManager.Load("Misc/prefab", "fab_post_success", typeof(GameObject)) as GameObject;
        ShowPostEffect(effMissionSuccess);

        soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_missionsuccess, Vector3.zero);
    }

    public void ShowMissionFailed() {
        if (effMissionFailed == null)
            effMissionFailed = ResourceManager.Load("Misc/prefab", "fab_post_faield", typeof(GameObject)) as GameObject;
        ShowPostEffect(effMissionFailed);

        soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_missionfailed, Vector3.zero);
    }

    public void ShowWarning() {
        if (effWarning == null)
            effWarning = ResourceManager.Load("Misc/prefab", "fab_post_warning", typeof(GameObject)) as GameObject;
        ShowPostEffect(effWarning);

        soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_danger, Vector3.zero);
    }

    public void ShowLevelUp() {
        if (effLevelUp == null)
            effLevelUp = ResourceManager.Load("Misc/prefab", "fab_post_levelup", typeof(GameObject)) as GameObject;
        ShowPostEffect(effLevelUp);
    }

    /// <summary>
    /// Drops the request silently when all three panels are busy. Only the icon whose index equals
    /// the type's number is shown, so cash uses Icon 0 and medic uses Icon 4. A quantity of 5 shows
    /// +5 in the gain text, -5 shows -5 in the loss text, and 0 leaves both empty.
    /// </summary>
    public void ShowItemDrop(ItemDropType type, int quantity, Vector3 pos) {
        if (effItemDrop.Count <= 0)
            return;

        ItemDropEffect item = effItemDrop[0];
        item.type = type;
        item.panel.transform.position = new Vector3(pos.x, pos.y, item.panel.transform.position.z);
        item.panel.SetActiveRecursively(true);
        for (int i = 0; i < item.icon.Length; i++)
            item.icon[i].gameObject.active = (i == (int)type);

        item.textMoneyInc.text = quantity > 0 ? "+" + quantity : string.Empty;
        item.textMoneyDec.text = quantity < 0 ? quantity.ToString() : string.Empty;

        effItemDrop.Remove(item);

        StartCoroutine("WaitForHideItemDrop", item);
    }

    /// <summary>
    /// Runs for about 3.2 seconds. The panel pops to 1.7 times its size and back over 0.2 seconds,
    /// rises at 30 units per second for one second, rises for another second while alpha falls from
    /// 1 to 0, then waits one second before it is hidden and returned to the pool.
    /// </summary>
    System.Collections.IEnumerator WaitForHideItemDrop(ItemDropEffect eff) {
        float alpha = 1;
        Color color = Color.white;
        Transform trans = eff.panel.transform;
        Vector3 pos = trans.position;
        int n = (int)eff.type;

        // Alpha goes back to 1 first, because the previous use of this panel ended fully faded.
        color = eff.icon[n].renderer.sharedMaterial.color;
        color.a = alpha;
        eff.icon[n].renderer.sharedMaterial.color = color;
        color = eff.textMoneyInc.renderer.sharedMaterial.color;
        color.a = alpha;
        eff.textMoneyInc.renderer.sharedMaterial.color = color;
        color = eff.textMoneyDec.renderer.sharedMaterial.color;
        color.a = alpha;
        eff.textMoneyDec.renderer.sharedMaterial.color = color;

        eff.panel.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(0.1f);
        eff.panel.transform.localScale = Vector3.one * 1.7f;
        yield return new WaitForSeconds(0.1f);
        eff.panel.transform.localScale = Vector3.one;

        float maxDelay = 1;
        float delay = maxDelay;
        while (delay > 0) {
            delay -= Time.deltaTime;
            if (delay < 0) delay = 0;

            pos.y += Time.deltaTime * 30;
            trans.position = pos;

            yield return 1;
        }

        maxDelay = 1;
        delay = maxDelay;
        while (delay > 0) {
            delay -= Time.deltaTime;
            // Clamping at 0 makes the last frame's alpha exactly 0 when a long frame overshoots.
            if (delay < 0) delay = 0;
            alpha = delay / maxDelay;

            color = eff.icon[n].renderer.sharedMaterial.color;
            color.a = alpha;
            eff.icon[n].renderer.sharedMaterial.color = color;
            color = eff.textMoneyInc.renderer.sharedMaterial.color;
            color.a = alpha;
            eff.textMoneyInc.renderer.sharedMaterial.color = color;
            color = eff.textMoneyDec.renderer.sharedMaterial.color;
            color.a = alpha;
            eff.textMoneyDec.renderer.sharedMaterial.color = color;

            pos.y += Time.deltaTime * 30;
            trans.position = pos;

            yield return 1;
        }

        yield return new WaitForSeconds(1);

        eff.panel.SetActiveRecursively(false);
        effItemDrop.Add(eff);
    }

    /// <summary>
    /// A call for the transform already being tracked is ignored, so repeated calls for one turret
    /// do not stack markers.
    /// </summary>
    public void ShowTargetTurret(Transform trans) {
        if (trans == target)
            return;
        if (effTargetTurret == null)
            effTargetTurret = ResourceManager.Load("Misc/prefab", "fab_effect_targeton3", typeof(GameObject)) as GameObject;
        StartCoroutine("UpdateTargetTurret", trans);
    }

    /// <summary>
    /// The marker follows the target for up to 3 seconds and stops early if the target object is
    /// deactivated. It is destroyed in every case, even when no active perspective camera is found
    /// and the loop never runs.
    /// </summary>
    System.Collections.IEnumerator UpdateTargetTurret(Transform trans) {
        GameObject obj = Instantiate(effTargetTurret) as GameObject;
        ExtUtil.SetLayerChildAll(obj.transform, 8);
        target = trans;

        float passTime = 0;
        bool isIdle = false;

        obj.animation.Play("targeton_start");

        Camera camMain = null;
        foreach (Camera cam in Camera.allCameras) {
            if (cam.gameObject.active && !cam.isOrthoGraphic) {
                camMain = cam;
                break;
            }
        }

        if (camMain != null) {
            while (passTime < 3) {
                if (!target.gameObject.active)
                    break;

                if (!isIdle && !obj.animation.isPlaying) {
                    obj.animation.Play("targeton_idle");
                    isIdle = true;
                }

                Vector3 pos = target.position;
                // The position goes from world to screen pixels through the game camera, then into
                // the UI camera's world space, with z pinned to the banner depth.
                Vector3 posScr = camMain.WorldToScreenPoint(pos);
                Vector3 posUI = AuiBase.uiCamera.ScreenToWorldPoint(posScr);
                posUI.z = postPos.z;
                obj.transform.position = posUI;
                obj.transform.rotation = postQuat;
                obj.transform.localScale = postScale * 0.4f;

                passTime += Time.deltaTime;
                yield return 1;
            }
        }

        DestroyObject(obj);
    }

    /// <summary>
    /// Each call makes a new clone, so overlapping banners can coexist until their five-second
    /// timers run out.
    /// </summary>
    void ShowPostEffect(GameObject source) {
        GameObject obj = Instantiate(source) as GameObject;
        obj.transform.position = postPos;
        obj.transform.rotation = postQuat;
        obj.transform.localScale = postScale;
        ExtUtil.SetLayerChildAll(obj.transform, 8);

        Destroy(obj, 5.0f);
    }
}
