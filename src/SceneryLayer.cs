using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One scrolling layer of scenery blocks. Its blocks are pooled copies under the layer, laid one
/// after another from the left of the view and taken back once they leave it. A finite layer lays
/// blockCount blocks and then hands on to the layer LevelManager picks next.
/// </summary>
public class SceneryLayer : MonoBehaviour {

    public List<SceneryBlock> blockPrefabs;
    public float parallaxSpeed = 1.0f;
    public bool isInfinite = true;
    public bool isMoonLevel;
    public int blockCount = 2;

    // Copies of each prefab: enough for three blocks of one kind across the view at once.
    private const int CopiesPerBlock = 3;

    private LevelManager levelManager;
    private PickupManager pickupManager;
    private List<SceneryBlock> pool;
    private List<SceneryBlock> laidBlocks;
    private float ScreenRightEdge;
    private bool createBlocks;
    private int blocksLaid;
    // Where the next block's left edge goes.
    private float nextBlockX;

    void Awake()
    {
        // Half the visible width, as PickupManager and EffectsManager compute it.
        ScreenRightEdge = Camera.main.aspect * Camera.main.orthographicSize;
        levelManager = transform.parent.GetComponent<LevelManager>();

        pool = new List<SceneryBlock>();
        laidBlocks = new List<SceneryBlock>();
        foreach (SceneryBlock prefab in blockPrefabs)
        {
            for (int i = 0; i < CopiesPerBlock; i++)
            {
                SceneryBlock block = Instantiate(prefab, transform);
                block.gameObject.SetActive(false);
                pool.Add(block);
            }
        }
    }

    public void Restart(PickupManager pickupManager)
    {
        this.pickupManager = pickupManager;

        foreach (SceneryBlock block in laidBlocks.ToArray())
        {
            TakeBack(block);
        }
        StartBlockCreation(-ScreenRightEdge);
    }

    public void StartBlockCreation(float fromX)
    {
        nextBlockX = fromX;
        blocksLaid = 0;
        createBlocks = true;
    }

    public void DisableBlockCreation()
    {
        createBlocks = false;
    }

    public void UpdateBlocks(float speed)
    {
        float move = speed * parallaxSpeed * Time.deltaTime;

        foreach (SceneryBlock block in laidBlocks.ToArray())
        {
            Vector3 pos = block.transform.position;
            pos.x -= move;
            block.transform.position = pos;
            if (pos.x + block.width / 2 < -ScreenRightEdge)
            {
                TakeBack(block);
            }
        }
        nextBlockX -= move;

        while (createBlocks && nextBlockX < ScreenRightEdge)
        {
            LayBlock();
        }
    }

    private void LayBlock()
    {
        SceneryBlock block = pool[Random.Range(0, pool.Count)];
        pool.Remove(block);
        laidBlocks.Add(block);

        block.transform.position = new Vector3(nextBlockX + block.width / 2, transform.position.y, transform.position.z);
        nextBlockX += block.width;
        block.gameObject.SetActive(true);

        // A block without a pickups holder has no pickups.
        if (block.pickups != null)
        {
            foreach (Pickup holder in block.pickups)
            {
                pickupManager.AddNewPickup(holder);
            }
        }
        foreach (Enemy enemy in block.enemies)
        {
            enemy.ResetEnemy();
        }

        blocksLaid++;
        if (!isInfinite && blocksLaid >= blockCount)
        {
            // The next layer goes on from where this one's last block ends.
            createBlocks = false;
            SceneryLayer next = levelManager.GetNextSceneryLayer(this);
            if (next != null)
            {
                next.StartBlockCreation(nextBlockX);
            }
        }
    }

    private void TakeBack(SceneryBlock block)
    {
        block.gameObject.SetActive(false);
        laidBlocks.Remove(block);
        pool.Add(block);
    }
}
