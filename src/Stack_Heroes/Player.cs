/*
 * Drives the player body, the following camera and the music pitch. ShootNormal and ShootOut,
 * gated by Play and Stop, fire upward impulses and toggle the flames. FixedUpdate reports the
 * truncated height as score, moves the camera and ends the run once the player drops 4.8 below the
 * camera. Trap hits knock traps and the player away and end the run unless item mode or its
 * aftermath protects it. Bonus and item triggers add points and start item mode, which auto-fires
 * until consumeBonusCount bonuses are taken; results leave through the three delegates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Player : MonoBehaviour
{

    public delegate void ResultDelegate();
    /// <summary>
    /// Set by the owner: called per bonus collected, on game over through GameOver, and with the
    /// height score every physics step while playing.
    /// </summary>
    public ResultDelegate resultDelegateAddPoint;
    public ResultDelegate resultDelegateGameOver;

    public delegate void ResultDelegateInt(int num);
    public ResultDelegateInt resultDelegateScore;

    public GameObject pointLine;
    public GameObject shakeField;
    public Animator bgItemAction;
    public Animator rocket;
    public Animator itemAction;
    public Transform uiTr;
    public Transform fieldTr;

    // Shoot
    public float shootVelocity = 250f;
    public float shootFixVelocity = 30f;

    // Fire
    public List<GameObject> fireList = new List<GameObject>();
    
    // Transform
    private Transform thisTr;
    private Transform cameraTr;

    // Rigidbody2D
    private Rigidbody2D playerRigidbody2D;
    /// <summary>
    /// SmoothDamp velocity state for both axes; it must persist between calls for the damping to
    /// work.
    /// </summary>
    private Vector2 cameraVelocity = new Vector2(0, 0);

    // Camera
    private Camera cameraMain;
    public float smoothCameraTime = 0.2f;
    public float moveCameraY = 1f;
    public int minCameraSize = 3;
    public int maxCameraSize = 4;

    // Pitch
    private float limitY = 4.8f;
    private float pitch = 1f;
    private float minPitch = 1f;
    private float maxPitch = 2f;

    public float goodScore = 5f;
    public float excellentScore = 10f;

    public float kickPlayerForce = 200f;
    public float kickTrapForce = 200f;

    /// <summary>
    /// isContinue marks a resumed run hovering until the first normal shot, isUseItem marks the
    /// rocket item, and isNoDie is the one-second immunity after the item ends.
    /// </summary>
    private bool isPlay = false;
    private bool isContinue = false;
    private bool isUseItem = false;
    public float useItemTime = 1f;
    public int consumeBonusCount = 3;
    private float shootTime = 0f;
    private float continueTime = 0f;
    private int bonusCount = 0;
    private bool isNoDie = false;

    public void Play()
    {
        isPlay = true;
    }

    public void Stop()
    {
        isPlay = false;
    }

    public void ShootNormal()
    {
        if (isPlay == false)
        {
            return;
        }

        if (this.isUseItem)
        {
            return;
        }

        // The first shot of a resumed run ends the hover: continue mode stops and the Y freeze is
        // lifted.
        isContinue = false;
        SetDefaultConstraints();
        Shoot(Vector2.up * shootVelocity);
    }

    public void Shoot(Vector2 velocity)
    {
        SetEffectShoot();
        SetPlayerVelocity(velocity);
        SetActiveFire(true);
    }

    private void SetPlayerVelocity(Vector2 force)
    {
        // Zeroing velocity first gives every shot the same lift regardless of current fall speed.
        playerRigidbody2D.velocity = Vector2.zero;
        playerRigidbody2D.AddForce(force);
    }

    /// <summary>
    /// Hides the flames; ignored during item mode, which keeps firing on its own.
    /// </summary>
    public void ShootOut()
    {
        if (isPlay == false)
        {
            return;
        }

        if (this.isUseItem)
        {
            return;
        }

        SetActiveFire(false);
    }

    private void SetActiveFire(bool isActive)
    {
        for (int i = 0; i < fireList.Count; i++)
        {
            fireList[i].SetActive(isActive);
        }
    }

    void Awake()
    {
        thisTr = transform;
        cameraMain = Camera.main;
        cameraTr = cameraMain.transform;

        playerRigidbody2D = GetComponent<Rigidbody2D>();

        SetPlayerSprite();
        SetPlayerScore();
    }

    private void SetPlayerSprite()
    {
        StringBuilder player = new StringBuilder();
        player.AppendFormat("dog{0}_front_suit", DataControl.SelectCharacter);
        GetComponent<SpriteRenderer>().sprite = Factory.CreateSprite("Game/" + player.ToString());
    }

    private void SetPlayerScore()
    {
        // A saved score means a resumed run: the player hovers with Y frozen and flames shown
        // until ShootNormal.
        if (DataControl.Score > 0)
        {
            isContinue = true;
            SetActiveFire(true);
            SetContinueConstraints();
        }
        else {
            SetDefaultConstraints();
        }

        // Player and camera are lifted by the saved score, matching the score = height rule in
        // FixedUpdate: with score 35 a player at y 0 starts at 35.
        thisTr.position = new Vector3(thisTr.position.x, DataControl.Score + thisTr.position.y, thisTr.position.z);
        cameraTr.position = new Vector3(cameraTr.position.x, DataControl.Score + cameraTr.position.y, cameraTr.position.z);
    }

    private void SetDefaultConstraints()
    {
        // Only rotation is frozen, so the player flies freely under gravity.
        playerRigidbody2D.constraints = 
            RigidbodyConstraints2D.FreezeRotation;
    }

    private void SetContinueConstraints()
    {
        // Also freezes Y so the resumed player hovers in place.
        playerRigidbody2D.constraints =
            RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY;
    }
    
    private void SetUseItemConstraints()
    {
        // Freezes X so the rocket climbs straight while its auto shots move Y.
        playerRigidbody2D.constraints =
            RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
    }

    void FixedUpdate()
    {
        if (isPlay)
        {
            // Height is truncated to int and reported every physics step, changed or not.
            SetScore((int)thisTr.position.y);
            MoveCamera();
            CheckGameOver();
        }
    }

    private void CheckGameOver()
    {
        // Ends the run when the player is more than limitY below the camera: camera at 20 and
        // player at 15.1 give 4.9 > 4.8. GameOver calls Stop, so this runs at most once.
        if (limitY < cameraTr.position.y - thisTr.position.y)
        {
            SfxControl.Play("scream_"+Random.Range(1,2));
            GameOver(); 
        }
    }

    private void MoveCamera()
    {
        // Item mode tracks the player on both axes with a short 0.05 s smoothing.
        if (isUseItem)
        {
            SetCameraPosition(thisTr.position.x, thisTr.position.y, 0.05f);
            ZoomInCamera();
            PitchOut();
        }
        else {
            // Outside item mode the camera only rises, toward moveCameraY above the player, so a
            // falling player drops out of view. The x target is the negated current x, which draws
            // x back toward 0 after item mode shifted it.
            float y = thisTr.position.y + moveCameraY;
            if (cameraTr.position.y < y)
            {
                SetCameraPosition(-cameraTr.position.x, y, smoothCameraTime);
            }
            ZoomOutCamera();
            PitchIn();
        }
    }

    // 카메라 위치를 변경
    private void SetCameraPosition(float changePosX, float changePosY, float smoothTime)
    {
        float posX = Mathf.SmoothDamp(cameraTr.position.x, changePosX, ref cameraVelocity.x, smoothTime);
        float posY = Mathf.SmoothDamp(cameraTr.position.y, changePosY, ref cameraVelocity.y, smoothTime);
        cameraTr.localPosition = new Vector3(posX, posY, -1f);
    }

    // 카메라 시야를 부스터 모드일때 시야로 점차 축소
    void ZoomInCamera()
    {
        // Shrinks by 1 per second down to minCameraSize; called from FixedUpdate, where
        // Time.deltaTime is the fixed step.
        if (cameraMain.orthographicSize > minCameraSize)
        {
            cameraMain.orthographicSize -= 1f * Time.deltaTime;
            if (cameraMain.orthographicSize < minCameraSize)
            {
                cameraMain.orthographicSize = minCameraSize;
            }
        }
    }

    // 카메라 시야를 기본 시야로 점차 확대
    void ZoomOutCamera()
    {
        // Grows back to maxCameraSize at the same rate.
        if (cameraMain.orthographicSize < maxCameraSize)
        {
            cameraMain.orthographicSize += 1f * Time.deltaTime;
            if (cameraMain.orthographicSize > maxCameraSize)
            {
                cameraMain.orthographicSize = maxCameraSize;
            }
        }
    }

    // 오디오 피치 점차 축소
    private void PitchIn()
    {
        // Lowers pitch toward 1 at 1 per second and calls BgmControl only while it changes.
        if (pitch > minPitch)
        {
            pitch -= 1f * Time.deltaTime;
            if (pitch < minPitch)
            {
                pitch = minPitch;
            }
            BgmControl.SetPitch(pitch);
        }
    }

    // 오디오 피치 점차 확대
    private void PitchOut()
    {
        // Raises pitch toward 2 at the same rate while item mode lasts.
        if (pitch < maxPitch)
        {
            pitch += 1f * Time.deltaTime;
            if (pitch > maxPitch)
            {
                pitch = maxPitch;
            }

            BgmControl.SetPitch(pitch);
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        switch (col.gameObject.name)
        {
            // The landing effect plays only while playing.
            case "Ground":
                {
                    if (isPlay == false)
                    {
                        return;
                    }
                    SetEffectLanding();
                }
                break;
            case "TrapCol":
                {
                    // The crash effect and field shake play on every trap hit, even after the run
                    // has stopped.
                    SetEffectCrash();
                    if (isPlay)
                    {
                        // Item mode and the post-item immunity only knock the trap away.
                        if (isUseItem || isNoDie)
                        {
                            KickTrap(col);
                        }
                        else {
                            KickTrap(col);
                            KickPlayer(col);
                            SetActiveFire(false);
                            SfxControl.Play("doghit_" + Random.Range(1, 3));
                            GameOver();
                        }
                    }
                    else
                    {
                        // After the run has stopped, later trap hits still scatter both bodies.
                        KickTrap(col);
                        KickPlayer(col);
                    }
                }
                break;
        }
    }

    // 착지시 파티클 생성
    private void SetEffectLanding()
    {
        GameObject particleObject = PrefabControl.MakeEffectLanding(thisTr.parent);
        Transform particleTr = particleObject.transform;
        particleTr.position = thisTr.position;
        particleTr.eulerAngles = thisTr.eulerAngles;

        SfxControl.Play("arrive");
    }

    // 발사 파티클 생성
    private void SetEffectShoot()
    {
        GameObject particleObject = PrefabControl.MakeEffectShoot(thisTr.parent);
        Transform particleTr = particleObject.transform;
        particleTr.eulerAngles = thisTr.eulerAngles;
        particleTr.position = new Vector3(thisTr.position.x, thisTr.position.y - 0.1f, thisTr.position.z);

        SfxControl.Play("shoot");
    }

    // 충돌 파티클 생성
    private void SetEffectCrash()
    {
        GameObject particleObject = PrefabControl.MakeEffectCrash(thisTr.parent);
        Transform particleTr = particleObject.transform;
        particleTr.position = thisTr.position;
        particleTr.eulerAngles = thisTr.eulerAngles;
        SfxControl.Play("damage");

        shakeField.SetActive(true);
    }

    // 플레이어 튕겨냄
    private void KickPlayer(Collision2D col)
    {
        // Releasing all constraints lets the player tumble and spin.
        playerRigidbody2D.constraints = RigidbodyConstraints2D.None;

        GameObject trap = col.gameObject;

        // Scaling by 1000 then dividing by the magnitude leaves a unit vector from trap to player,
        // so the push is kickPlayerForce regardless of distance.
        Vector2 kickForce = (thisTr.position - trap.transform.position) * 1000f;
        kickForce /= kickForce.magnitude;
        playerRigidbody2D.AddForce(kickForce * kickPlayerForce);

        // Random.Range(0, 2) yields 0 or 1, picking a spin of up to 50 in either direction.
        int rand = Random.Range(0, 2);

        if (rand == 0)
        {
            playerRigidbody2D.AddTorque(Random.Range(0f,50f));
        }
        else {
            playerRigidbody2D.AddTorque(-1 * Random.Range(0f, 50f));
        }
    }

    // 발판 튕겨냄
    private void KickTrap(Collision2D col)
    {
        GameObject trap = col.gameObject;

        // The trap becomes a falling trigger body moved under fieldTr, so it drops through
        // everything instead of colliding again.
        Rigidbody2D rigidObject = trap.GetComponent<Rigidbody2D>();
        rigidObject.mass = 1f;
        rigidObject.gravityScale = 1f;
        Collider2D colObject = trap.GetComponent<Collider2D>();
        colObject.isTrigger = true;

        trap.transform.SetParent(fieldTr);

        Vector2 kickForce = (trap.transform.position - thisTr.position) * 1000f;
        kickForce /=  kickForce.magnitude;
        rigidObject.AddForce(kickForce * kickTrapForce);
        int rand = Random.Range(0, 2);

        if (rand == 0)
        {
            rigidObject.AddTorque(Random.Range(0f, 50f));
        }
        else {
            rigidObject.AddTorque(-1 * Random.Range(0f, 50f));
        }

    }

    private void SetScore(int score)
    {
        if (resultDelegateScore!=null)
        {
            resultDelegateScore(score);
        }
    }

    private void GameOver()
    {
        // Stop comes first so that, when the callback runs, FixedUpdate and the trap branch no
        // longer treat the player as playing.
        this.Stop();

        if (resultDelegateGameOver!=null)
        {
            resultDelegateGameOver();
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        switch (col.gameObject.name)
        {
            case "Bonus":
                {
                    if (resultDelegateAddPoint!=null)
                    {
                        resultDelegateAddPoint();
                    }
                    SetEffectBonus();

                    // Renaming keeps a second trigger before the delayed Destroy from matching
                    // Bonus again.
                    col.gameObject.name = "Bonus_Die";
                    Destroy(col.gameObject, 0.01f);

                    if (isUseItem)
                    {
                        // In item mode, collecting consumeBonusCount bonuses (3 by default) ends
                        // the item.
                        bonusCount++;

                        if (bonusCount >= consumeBonusCount)
                        {
                            ConsumeItem();
                        }
                    }
                }
                break;
            case "ItemCol":
                {
                    if (isPlay == false)
                    {
                        return;
                    }
                    UseItem();
                    SetEffectBonus();

                    GameObject go = col.gameObject;
                    // The collider is a child, so its parent is destroyed to remove the whole
                    // item; the rename blocks a repeat match meanwhile.
                    GameObject parent = go.transform.parent.gameObject;
                    go.name = "ItemCol_Die";
                    Destroy(parent, 0.01f);
                }
                break;
        }
    }

    // 아이템 이펙트
    private void SetEffectBonus()
    {
        SfxControl.Play("bonus");
        GameObject particle = PrefabControl.MakeEffectBonus(transform.parent);
        particle.transform.position = thisTr.position;
    }

    // 아이템 사용
    private void UseItem()
    {
        // Stands the player upright, freezes X, resets both counters, then tells the three
        // animators to play.
        SetUseItemConstraints();
        thisTr.eulerAngles = new Vector3(0f, 0f, 0f);
        this.isUseItem = true;
        shootTime = 0;
        bonusCount = 0;
        pointLine.SetActive(isUseItem);

        bgItemAction.SetTrigger("play");
        rocket.SetTrigger("play");
        itemAction.SetTrigger("play");
    }

    // 아이템 사용 끝
    private void ConsumeItem()
    {
        // Turns off the point line and flames, stops the animators and starts the one-second
        // immunity.
        isUseItem = false;
        pointLine.SetActive(isUseItem);
        SetActiveFire(isUseItem);

        bgItemAction.SetTrigger("stop");
        rocket.SetTrigger("stop");
        itemAction.SetTrigger("stop");
        StartCoroutine(CoroutineNoDie());
    }

    // 무적 조건으로 안전하지만 발판을 침범 할수 있는 공간으로 이동후 원상 복귀
    IEnumerator CoroutineNoDie()
    {
        // While isNoDie holds, trap hits only kick the trap; after one second the X freeze from
        // item mode is lifted.
        isNoDie = true;
        yield return new WaitForSeconds(1);
        SetDefaultConstraints();
        isNoDie = false;
    }

    // 아이템 사용후 로켓 날림
    void Update()
    {
        if (isUseItem)
        {
            // Item mode fires a double-strength shot about every 0.08 s; resetting to 0 drops any
            // overshoot of the frame time.
            shootTime += Time.deltaTime;
            if (shootTime > 0.08f)
            {
                shootTime = 0f;
                Shoot(Vector2.up * shootVelocity * 2);
            }
        }

        if (isContinue)
        {
            // Continue mode only replays the shoot effect every 0.2 s while the body stays frozen
            // in Y.
            continueTime += Time.deltaTime;
            if (continueTime > 0.2f)
            {
                continueTime = 0f;
                SetEffectShoot();
            }
        }
    }
}
