/*
 * Slides kitty models between three anchors using two slots, each a transform, model and visual
 * kept together. leftCenterAnim moves the left slot and centerRightAnim moves the right slot.
 * prevKitty brings the left slot in from the left while the right slot leaves to the right, and
 * nextKitty does the mirror image. When the slot that must come in is the one already at the
 * center, the slots first trade roles. Start must run before either switch call, since it builds
 * the animations.
 */
using UnityEngine;

using Dratetix;

public class KittySwitch : MonoBehaviour
{
    public enum PosType
    {
        Left, Center, Right
    };

    public Vector3 leftAnchor;
    public Vector3 centerAnchor;
    public Vector3 rightAnchor;
    public GameObject[] kittyModels;
    public int leftIdx = 0;
    public int rightIdx = 1;
    public GameObject leftModel;
    public GameObject rightModel;
    public KittyVisual leftVisual;
    public KittyVisual rightVisual;
    public KittyVisual accessoryVisual;

    public float moveTime = 0.5f;
    public Transform leftKittyTr;
    public Transform rightKittyTr;

    /// <summary>
    /// Each slot's resting place after the last switch; prevKitty and nextKitty read these to
    /// decide whether the slots must trade roles.
    /// </summary>
    public PosType leftKittyPos = PosType.Left;
    public PosType rightKittyPos;

    bool isMovingRight = false;
    bool isMovingLeft = false;
    bool isMoving = false;

    ParamAnimation<Vector3> leftCenterAnim;
    ParamAnimation<Vector3> centerRightAnim;

    public void prevKitty(int skinIdx)
    {
        leftCenterAnim.reset(leftAnchor, centerAnchor, moveTime);
        centerRightAnim.reset(centerAnchor, rightAnchor, moveTime);

        // hide left kitty
        if(rightKittyPos == PosType.Right)
        {
            rightKittyTr.position = leftAnchor;
            var tmpTr = rightKittyTr;
            rightKittyTr = leftKittyTr;
            leftKittyTr = tmpTr;
            var tmpGo = leftModel;
            leftModel = rightModel;
            rightModel = tmpGo;
            var tmp = leftVisual;
            leftVisual = rightVisual;
            rightVisual = tmp;

            leftKittyPos = PosType.Left;
            rightKittyPos = PosType.Center;
        }
        // The incoming left slot and the accessory preview take the new skin and that skin's
        // accessory.
        leftVisual.setSkin(skinIdx);
        accessoryVisual.setSkin(skinIdx);

        leftVisual.setAccessory(TitleControl.getInstance().getKittyAccessoryId(skinIdx));
        accessoryVisual.setAccessory(TitleControl.getInstance().getKittyAccessoryId(skinIdx));

        isMovingRight = true;
        isMoving = true;
    }

    public void nextKitty(int skinIdx)
    {
        leftCenterAnim.reset(centerAnchor, leftAnchor, moveTime);
        centerRightAnim.reset(rightAnchor, centerAnchor, moveTime);

        // hide right kitty
        if(leftKittyPos == PosType.Left)
        {
            leftKittyTr.position = rightAnchor;

            var tmpTr = leftKittyTr;
            leftKittyTr = rightKittyTr;
            rightKittyTr = tmpTr;
            var tmpGo = leftModel;
            leftModel = rightModel;
            rightModel = tmpGo;
            var tmp = leftVisual;
            leftVisual = rightVisual;
            rightVisual = tmp;

            leftKittyPos = PosType.Center;
            rightKittyPos = PosType.Right;
        }
        rightVisual.setSkin(skinIdx);
        accessoryVisual.setSkin(skinIdx);

        rightVisual.setAccessory(TitleControl.getInstance().getKittyAccessoryId(skinIdx));
        accessoryVisual.setAccessory(TitleControl.getInstance().getKittyAccessoryId(skinIdx));

        isMovingLeft = true;
        isMoving = true;
    }

    public void setInitKitty(KittyDesc desc)
    {
        leftVisual.setSkin(desc.index);
        rightVisual.setSkin(desc.index);
        accessoryVisual.setSkin(desc.index);

        leftVisual.setAccessory(TitleControl.getInstance().getKittyAccessoryId(desc.index));
        rightVisual.setAccessory(TitleControl.getInstance().getKittyAccessoryId(desc.index));
        accessoryVisual.setAccessory(TitleControl.getInstance().getKittyAccessoryId(desc.index));
    }

    // Use this for initialization
    void Start()
    {
        leftCenterAnim = new ParamAnimation<Vector3>(leftAnchor, centerAnchor, moveTime, new LinearVector3Animator());
        centerRightAnim = new ParamAnimation<Vector3>(centerAnchor, rightAnchor, moveTime, new LinearVector3Animator());
        
        leftVisual.initialize();
        rightVisual.initialize();
        accessoryVisual.initialize();
        
        TitleControl.Events.register(EventName.SwitchAccessory, switchAccessory);
        TitleControl.Events.register(EventName.FromAccessoryConfigBegin, confirmAccessory);
    }
    
    void Update()
    {
        if(isMoving)
        {
            leftKittyTr.position = leftCenterAnim.progress(Time.deltaTime);
            rightKittyTr.position = centerRightAnim.progress(Time.deltaTime);

            // Both animations share moveTime, so the end of leftCenterAnim is taken as the end of
            // the switch; the positions recorded here are the ones the next switch call expects.
            if(leftCenterAnim.Completed)
            {
                if(isMovingLeft) 
                {
                    leftKittyPos = PosType.Left;
                    rightKittyPos = PosType.Center;
                }
                else if(isMovingRight) 
                {
                    leftKittyPos = PosType.Center;
                    rightKittyPos = PosType.Right;
                }
                
                isMoving = false;
                isMovingLeft = false;
                isMovingRight = false;

                TitleControl.Events.trigger(EventName.SwitchKittyEnd, this, this);
            }
        }
    }

    public void switchAccessory(object sender, object args)
    {
        // args must be a boxed int accessory id; only the accessory preview changes until
        // confirmAccessory copies an id to both slot visuals.
        accessoryVisual.setAccessory((int)args);
    }

    void confirmAccessory(object sender, object args)
    {
        leftVisual.setAccessory((int)args);
        rightVisual.setAccessory((int)args);
    }
}
