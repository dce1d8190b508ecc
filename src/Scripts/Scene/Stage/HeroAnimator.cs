/*
 * Hero animator that loads animation clips per weapon, equips weapon models and adds a recoil kick
 * to the spine when shooting. Init builds the clip lists and finds the spine bone. ShootRebound
 * starts Rebound, which swings the spine a few degrees and back while Update samples the held clip
 * by hand; afterwards normal playback resumes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeroAnimator : UnitAnimator
{
    public UnitWeapon weapon;
    public int currentWeaponCode;

    Transform transSpine;

    /// <summary>
    /// A clip name is the type name, an optional two-digit suffix from 01 to 04, then weaponId, so
    /// attack yields attack through attack04, each followed by weaponId. Names with no clip are
    /// skipped, so a list may be shorter or empty.
    /// </summary>
    public void ResetAnimation(string weaponId)
    {
        animationClips = new List<AnimationClip>[(int)AnimationType.max];

        for (int a=0; a<(int)AnimationType.max; a++)
        {
            animationClips[a] = new List<AnimationClip>();
            AnimationType animType = (AnimationType)a;
            for (int i=0; i<5; i++)
            {
                string stAni = animType.ToString();
                if (i > 0)
                    stAni += string.Format("{0:00}", i);
                stAni += weaponId;

                if (animation[stAni] != null)
                    animationClips[a].Add(animation[stAni].clip);
            }
        }
    }

	public override void SetWeapon(int weaponCode)
	{
        if (weapon == null)
        {
            weapon = gameObject.AddComponent<UnitWeapon>();
        }

        int iconCode = 2001; //default

        // Codes from 2301 up are used directly as the icon code; lower codes are looked up in
        // WeaponList.
        if (weaponCode >= 2301)
        {
            iconCode = weaponCode;
        }
        else
        {
            iconCode = WeaponList.GetInfoFromCode(weaponCode).iconCode;
        }

        weapon.SetWeapon(iconCode, true);
        currentWeaponCode = iconCode;
    }

    public void ResetSpineTransform()
    {
        transSpine = ExtUtil.FindChildAll(transform, "Bip001 Spine1");
    }

    public override void Init(string weaponId)
    {
        ResetAnimation(weaponId);
        
        thisAni = animation;
        isReserveNextAnimation = false;
        controller = gameObject.GetComponent<UnitController>();

        //start shotting
        thisAni.Stop();

        //have to get bone after return from shop or another scene
        ResetSpineTransform();
    }

    public override void ShootRebound()
    {
        // Unity cannot start coroutines on an inactive GameObject, so the kick is skipped there.
        if (!gameObject.active) return;

        StopCoroutine("Rebound");
        StartCoroutine("Rebound");
    }


    bool isRebound;
    float rebound;
    bool reboundDir = true;
    float aniTime;

    void Update()
    {
        if (isRebound)
        {
            aniTime += Time.deltaTime;
            // Past the clip end, Default wrap mode holds the last frame and other modes wrap: a
            // length of 1.0 and a time of 1.05 give 0.05.
            if (aniTime > thisAni.clip.length)
            {
                if (thisAni.clip.wrapMode == WrapMode.Default)
                    aniTime = thisAni.clip.length;
                else
                    aniTime -= thisAni.clip.length;
            }

            // Samples the clip at aniTime and then stops it, so the pose is set by hand each frame
            // and the spine kick is layered on top.
            thisAni.Play();
            thisAni[thisAni.clip.name].time = aniTime;
            thisAni[thisAni.clip.name].enabled = true;
            thisAni.Sample();
            thisAni.Stop();
        }
    }

    IEnumerator Rebound()
    {
        // Waits one frame before taking over the clip time.
        yield return 1;

        isRebound = true;
        aniTime = thisAni[thisAni.clip.name].time;

        while (true)
        {
            if (reboundDir)
            {
                // At 250 degrees per second, the kick reaches 7 degrees in about 0.028 s and
                // returns just as fast.
                rebound += Time.deltaTime * 250f;
                if (rebound >= 7f)
                {
                    rebound = 7f;
                    reboundDir = false;
                }
            }
            else
            {
                rebound -= Time.deltaTime * 250f;
                if (rebound <= 0)
                {
                    rebound = 0f;
                    reboundDir = true;

                    isRebound = false;
                    // Playback resumes from the point Update had advanced the clip to.
                    thisAni[thisAni.clip.name].time = aniTime;
                    thisAni.Play();
                    yield break;
                }
            }

            yield return 1;
            // rebound and reboundDir are not reset when the coroutine restarts, so a new shot
            // mid-kick continues from the current angle.
            transSpine.localRotation *= Quaternion.Euler(new Vector3(0f, -rebound, rebound));
        }
    }
}
