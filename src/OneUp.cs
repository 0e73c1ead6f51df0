/*
 * Shows a pickup that revives the companion: each enable rearms its trigger child and shows it
 * when the companion is inactive and enough score has passed since the last one. Picking it up
 * moves the companion here and activates it 0.2 s later.
 */
using UnityEngine;

public class OneUp : MonoBehaviour {
    private PlayerControl player;
    private Friend friend;
    private GameObject oneUpTrigger;
    private Animator triggerAnim;
    private bool used;

    void Awake()
    {
        player = FindObjectOfType<PlayerControl>();
        friend = player.friend;
        oneUpTrigger = transform.GetChild(0).gameObject;
        triggerAnim = oneUpTrigger.GetComponent<Animator>();
        triggerAnim.SetTrigger("Anim");
        oneUpTrigger.SetActive(false);
    }

    void OnEnable()
    {
        if (used)
        {
            triggerAnim.SetTrigger("Anim");
            used = false;
        }
        oneUpTrigger.SetActive(false);
        // With lastOneUpSpawn 100 and oneUpSpawnAtScore 500, the pickup shows once InProgressScore
        // passes 600.
        if (!player.friendActivated && GameManager.Game.lastOneUpSpawn + GameManager.Game.oneUpSpawnAtScore < GameManager.Game.InProgressScore)
        {
           ShowOneUp();
        }
    }

    public void ActivateOneUp()
    {
        triggerAnim.SetTrigger("PickedUp");
        SoundManager.PlaySfx("OneUp");
        friend.transform.position = transform.position;
        Invoke("ActivateFriend", 0.2f);
        // used makes the next OnEnable replay the Anim trigger.
        used = true;
    }

    private void ActivateFriend()
    {
        friend.gameObject.SetActive(true);
        friend.anim.SetTrigger("Reset");
    }

    public void ShowOneUp()
    {
        oneUpTrigger.SetActive(true);
        GameManager.Game.OneUpSpawned();
    }
}
