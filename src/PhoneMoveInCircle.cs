/*
 * Makes the object twitch around its starting point while IsMoving is set, alternating a 1-second
 * move toward a random point 0.1 from that start, playing "Move", with a 0.5-second rest playing
 * "Idle". StartMove and StopMove switch this on and off, and both rely on Start having stored the
 * start point and the Animator.
 */
using UnityEngine;

public class PhoneMoveInCircle : MonoBehaviour
{
    public bool IsMoving;
    Vector3 OriginalPoint;
    float radius=0.1f;
    float MoveTime = 1f;
    float RestTime = 0.5f;

    float mTime_MoveStart;
    float mTime_RestStart;
    Vector3 targetPos;
    float MoveSpeed;

    Animator anime;
    public enum MotionState
    {
        Rest,
        Move
    };
    MotionState state;
    void Start()
    {
        OriginalPoint = this.transform.position;
        anime = GetComponent<Animator>();

    }

    public void StartMove()
    {
        IsMoving = true;
        Move();
    }
    public void StopMove()
    {
        IsMoving = false;
        Rest();
    }
    void Update()
    {
        if (!IsMoving)
            return;
        StateHandle();
        ChangeStateJudge();
    }
    void ChangeStateJudge()
    {
        switch (state)
        {
            case MotionState.Move:
                if (Time.time - mTime_MoveStart > MoveTime)
                {
                    Rest();
                }
                break;
            case MotionState.Rest:
                if (IsMoving && Time.time - mTime_RestStart > RestTime)
                {
                    Move();
                }
                break;

        }
    }

    void Move()
    {
        state = MotionState.Move;
        targetPos = GetRandomPoint();
        mTime_MoveStart = Time.time;
        anime.Play("Move");
        // Speed is set so the move takes MoveTime: a target 0.2 units away with MoveTime 1 gives
        // 0.2 units per second.
        MoveSpeed = Vector3.Distance(this.transform.position, targetPos) / MoveTime;
    }

    void Rest()
    {
        state = MotionState.Rest;
        mTime_RestStart = Time.time;
        anime.Play("Idle");
    }
    void StateHandle()
    {
        switch (state)
        {
            case MotionState.Move:
                this.transform.position = Vector3.MoveTowards(this.transform.position, targetPos, MoveSpeed * Time.deltaTime);
                break;
            case MotionState.Rest:
                break;
        }
    }

    Vector3 GetRandomPoint()
    {
        // Random x and y in [-1, 1] are normalized and scaled, giving an offset of length radius
        // in the xy plane; a zero vector normalizes to zero, leaving the start point as target.
        Vector3 RandomPos = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized*radius;

        return OriginalPoint + RandomPos;
    }
}
