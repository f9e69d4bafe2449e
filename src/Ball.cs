/*
 * Moves one pooled ball sideways across the screen, spinning it and keeping its shadow on the
 * ground line. The shadow is scaled by the ball's height. Once the ball passes x = ±16 it parents
 * itself back under a pool and deactivates. GameManager reuses it by calling SetProps before each
 * run. A Wall trigger asks GameManager once per run to move that side's tip to the next queued
 * ball. A Ground trigger plays the bounce sound while the ball is on screen.
 */
using UnityEngine;

public class Ball : MonoBehaviour {
    private Transform player;
    private AudioSource ballSoundMgr;
    private float speed = 2f;
    private bool isChangedTip;
    public float size;
    public int colorId;
    private float angleSpeed = 3f;
    float height;
    float baseGravity;
    int ballBirthPosx = 14;
    int ballBirthPosxMax = 16;
    Transform ball;
    Transform shadow;
    SpriteRenderer sr;
    Rigidbody2D rigi2d;

    private void Awake() {
        ball = transform.Find("ball");
        shadow = transform.Find("shadow");
        sr = ball.GetComponent<SpriteRenderer>();
        rigi2d = GetComponent<Rigidbody2D>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        ballSoundMgr = GetComponent<AudioSource>();
    }

    private void Update() {
        transform.Translate(Vector2.right * speed * Time.smoothDeltaTime);
        ball.Rotate(Vector3.forward * angleSpeed * Time.smoothDeltaTime);
        shadow.position = new Vector2(transform.position.x, -2.85f);
        // Shadow width grows linearly with height and is zero at y = -3.2; at y = 0.8 it is 0.3 *
        // 4 = 1.2.
        shadow.localScale = new Vector2(0.3f * (transform.position.y + 3.2f), 1.1f);
        // A ball moving right started from the left spawn, so it returns to poolL, the pool
        // ToCreateBall uses for that side. isChangedTip is reset so the reused ball can trigger a
        // tip change again.
        if (transform.position.x > ballBirthPosxMax) {
            transform.parent = GameManager.instance.poolL;
            isChangedTip = false;
            gameObject.SetActive(false);
        } else if (transform.position.x < -ballBirthPosxMax) {
            transform.parent = GameManager.instance.poolR;
            isChangedTip = false;
            gameObject.SetActive(false);
        }
    }
    private void OnTriggerEnter2D(Collider2D col) {
        if (col.CompareTag("Wall")) {
            if (!isChangedTip) {
                isChangedTip = true;
                // Positive speed means the ball came from the left, so it belongs to leftBallQueue
                // (side 0).
                int side = speed > 0 ? 0 : 1;
                GameManager.instance.ChangeTip(side);
            }
        }
        if (col.CompareTag("Ground")) {
            if (player)
                if (transform.position.x > Global.ScreenLB.x && transform.position.x < Global.ScreenRT.x) ballSoundMgr.Play();
        }
    }

    public void SetProps(float size, int colorId, float speed, int side, float height) {
        this.size = size;
        this.transform.localScale = Vector2.one * size;
        baseGravity = Random.Range(1.05f,1.2f);
        rigi2d.gravityScale = baseGravity;
        this.colorId = colorId;
        sr.sprite = Global.instance.BallSp[colorId];
        // side -1 gives positive speed and a start at x = -14 (moving right); side 1 gives
        // negative speed and a start at x = 14.
        this.speed = -side * speed;
        // Spin direction follows the side, so balls from opposite sides rotate opposite ways.
        this.angleSpeed = side * Random.Range(70, 100);
        transform.position = new Vector2(side * ballBirthPosx, height);
    }

}
