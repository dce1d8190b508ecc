/*
 * Flies the object along a fixed path of waypoints: a vertical climb, a quarter-circle turn into
 * level flight, a straight cruise, a quarter-circle turn down, and a vertical drop onto the
 * destination. MoveTo builds the waypoints into flyingPath and starts CoroutineMove. CoroutineMove
 * steps along the waypoints each frame while accelerating, and yaws the body toward the
 * destination. At set waypoints it starts TiltDown or TiltUp on tiltTran. Stop halts all three
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TransportControl : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance; this is the cap that CoroutineMove accelerates to.
    /// </summary>
    public static float maxSpeed = 18f;

    public Transform tiltTran;
    /// <summary>
    /// Not reset per trip: CoroutineMove adds acceleration to whatever value was left from the last
    /// one.
    /// </summary>
    public float moveSpeed;
    /// <summary>
    /// Cleared only when CoroutineMove reaches the last waypoint, so after Stop it keeps its last
    /// value.
    /// </summary>
    public bool isMoving = false;

    private List<Vector3> flyingPath;

    /// <summary>
    /// With eight sines this builds 22 waypoints: 0–1 climb, 2–9 upward arc, 10–11 cruise, 12–19
    /// downward arc, 20–21 drop. height is the cruise altitude, and eHeight (10) is both the arc
    /// radius and the vertical stretch at each end.
    /// </summary>
    public void MoveTo(Vector3 dest, float height)
    {
        Vector3 pos = transform.position;
        float eHeight = 10f;
        Vector3 dir = (dest - pos);
        dir.y = 0f;
        dir.Normalize();

        flyingPath = new List<Vector3>();
        flyingPath.Add(pos);
        pos.y = height - eHeight;
        flyingPath.Add(pos);

        // sin(90° − θ) equals cos θ, so pairing entry i with entry Length − i − 1 gives cos/sin
        // pairs, and the arc points lie on a circle of radius eHeight.
        float[] sins = {
            Mathf.Sin(Mathf.Deg2Rad * 10f),
            Mathf.Sin(Mathf.Deg2Rad * 20f),
            Mathf.Sin(Mathf.Deg2Rad * 30f),
            Mathf.Sin(Mathf.Deg2Rad * 40f),
            Mathf.Sin(Mathf.Deg2Rad * 50f),
            Mathf.Sin(Mathf.Deg2Rad * 60f),
            Mathf.Sin(Mathf.Deg2Rad * 70f),
            Mathf.Sin(Mathf.Deg2Rad * 80f)
        };
        // This is the center of the upward arc, 10 ahead of the climb top and level with it. At i
        // = 0 the point is 9.85 behind the center and 1.74 above it.
        Vector3 betweenPos = dir * eHeight + pos;
        betweenPos.y = height - eHeight;
        Vector3 calc = betweenPos;
        for (int i = 0; i < sins.Length; i++)
        {
            calc = betweenPos - dir * eHeight * sins[sins.Length - i - 1];
            calc.y = betweenPos.y + eHeight * sins[i];
            flyingPath.Add(calc);
        }
        pos = betweenPos;
        pos.y = height;
        flyingPath.Add(pos);

        // Level flight ends eHeight short of dest, so the descending arc finishes directly above
        // it.
        pos = dest - dir * eHeight;
        pos.y = height;
        flyingPath.Add(pos);

        betweenPos = pos;
        betweenPos.y -= eHeight;
        for (int i = 0; i < sins.Length; i++)
        {
            calc = betweenPos + dir * eHeight * sins[i];
            calc.y = betweenPos.y + eHeight * sins[sins.Length - i - 1];
            flyingPath.Add(calc);
        }

        pos = dest;
        pos.y = height - eHeight;
        flyingPath.Add(pos);

        flyingPath.Add(dest);

        StartCoroutine("CoroutineMove");
    }

    public void Stop()
    {
        StopCoroutine("CoroutineMove");
        StopCoroutine("TiltDown");
        StopCoroutine("TiltUp");
    }

    private IEnumerator CoroutineMove()
    {
        float accelSpeed = 50f;
        float minSpeed = 0.05f;
        int curPath = 0;
        int nextPath = curPath + 1;
        bool startRotate = false;
        bool stopRotate = false;
        Vector3 destDir = flyingPath[flyingPath.Count - 1] - flyingPath[0];
        destDir.y = 0f;

        isMoving = true;

        while (true)
        {
            Vector3 pos2 = transform.position;
            Vector3 dir2 = flyingPath[nextPath] - flyingPath[curPath];
            dir2.Normalize();
            if (accelSpeed != 0)
            {
                moveSpeed += accelSpeed * Time.deltaTime;
                if (moveSpeed > maxSpeed)
                {
                    moveSpeed = maxSpeed;
                    accelSpeed = 0;
                }
                else if (accelSpeed < 0 && moveSpeed < minSpeed)
                {
                    moveSpeed = minSpeed;
                    accelSpeed = 0;
                }
            }
            pos2 += dir2 * moveSpeed * Time.deltaTime;
            transform.position = pos2;

            // Progress is measured from the segment start. Overshoot carries into the next segment
            // rather than snapping to the waypoint, except at the final one.
            float lenDest = Vector3.Distance(flyingPath[curPath], flyingPath[nextPath]);
            float lenMoved = Vector3.Distance(flyingPath[curPath], pos2);
            if (lenMoved >= lenDest)
            {
                if (nextPath == flyingPath.Count - 1)
                {
                    transform.position = flyingPath[nextPath];
                    break;
                }
                curPath++;
                nextPath = curPath + 1;
                if (curPath == 1)
                {
                    startRotate = true;
                    StartCoroutine("TiltDown");
                }
                // With eight arc points, this fires when the segment starting at the first
                // descending-arc point begins, so the body levels as the descent starts.
                if (nextPath == flyingPath.Count - 9)
                {
                    StartCoroutine("TiltUp");
                }
                if (nextPath == flyingPath.Count - 1)
                {
                    // The final drop decelerates at 2 per second down to a floor of 0.05.
                    accelSpeed = -2f;
                }
            }

            if (startRotate && !stopRotate)
            {
                // rot is the signed yaw in degrees from the current facing to the
                // start-to-destination direction, wrapped to −180..180. Turning by rot × deltaTime
                // each frame shrinks the gap proportionally until it is under 0.1°, then the
                // rotation snaps exactly.
                float rot = Quaternion.FromToRotation(transform.forward, destDir).eulerAngles.y;
                if (rot > 180f) rot = -360f + rot;
                if (Mathf.Abs(rot) < 0.1f)
                {
                    transform.rotation = Quaternion.LookRotation(destDir);
                    stopRotate = true;
                }
                else
                {
                    transform.rotation *= Quaternion.Euler(new Vector3(0f, Time.deltaTime * rot, 0f));
                }
            }

            yield return 1;
        }

        isMoving = false;
    }

    /// <summary>
    /// Pitches tiltTran to 15° at 10° per second, taking about 1.5 s, and always ends exactly at
    /// 15.
    /// </summary>
    private IEnumerator TiltDown()
    {
        float x = 0f;
        while (x < 15f)
        {
            x += Time.deltaTime * 10f;
            if (x > 15f) break;
            tiltTran.localRotation = Quaternion.Euler(new Vector3(x, 0, 0));
            yield return 1;
        }
        tiltTran.localRotation = Quaternion.Euler(new Vector3(15f, 0, 0));
    }

    /// <summary>
    /// Mirror of TiltDown, returning the pitch to 0°.
    /// </summary>
    private IEnumerator TiltUp()
    {
        float x = 15f;
        while (x > 0)
        {
            x -= Time.deltaTime * 10f;
            if (x < 0f) break;
            tiltTran.localRotation = Quaternion.Euler(new Vector3(x, 0, 0));
            yield return 1;
        }
        tiltTran.localRotation = Quaternion.Euler(new Vector3(0f, 0, 0));
    }
}
