/*
 * A plain mover that is not a MonoBehaviour. It slides a position along X and reverses at -7 and
 * 7. The owner calls Start to begin, calls Update each frame, and reads GetPosition and IsEnd.
 */
using UnityEngine;

public class SideMove
{
    int lvmax = 100;
    float accel = 0.5f;
    float speed = 1f;
    float minX = -7.0f;
    float maxX = 7.0f;

    float velX;
    int cnt;
    Vector3 pos;
    int max;

    int move;
    bool isEnd;
    //------------------
    public SideMove()
    {
        isEnd = false;
        move = 0;
    }

    public Vector3 GetPosition()
    {
        return (pos);
    }
    public void SetPosition(Vector3 pos)
    {
        this.pos = pos;
    }

    public bool IsEnd()
    {
        return (isEnd);
    }

    public void Start(Vector3 pos)
    {
        this.pos = pos;
        // Movement always starts at the left edge and heads right.
        this.pos.x = minX;

        float lv = 1;
        if (lv >= lvmax)
        {
            lv = lvmax;
        }

        // With lv fixed at 1, velX = 1 + 0.5 * 1 / 100 = 1.005 units per second.
        velX = speed + accel * lv / lvmax;
        move = 1;
    }

    public void Update()
    {
        if (move == 0)
        {
            return;
        }
        float sp = velX;

        pos.x += sp * TimeMng.DeltaTime(TimeMng.Type.GAMETIME);

        //横移動
        if (pos.x > maxX || pos.x < minX)
        {
            velX = -velX;
            cnt++;
            // max stays 0 because nothing here assigns it, so the first reversal, about 14 s after
            // Start, sets isEnd. The movement itself continues, since only move stops it.
            if (cnt > max)
            {
                isEnd = true;
            }
        }
    }
}
