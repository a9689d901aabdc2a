/*
 * Runs a match-three board of lineNum by rowNum sprite blocks, where Blocks[i, j] holds row i
 * (stacked upward) and column j (to the right), and each block's name is its sprite index, which
 * is all that matching compares. Clicks on two neighbours, or a slide from one block, arrive as
 * events and go to TryChange. TryChange tests the swap on a copy of the names, then plays either
 * Change followed by DeleteBlock, or FakeChange, which swaps and swaps back. DeleteBlock fades
 * matched blocks, drops the columns and fills the top with random blocks, then calls
 * HandleAfterDelete. HandleAfterDelete deletes again while triples remain, rebuilds the board when
 * no swap could match, or else unlocks input. IsCanMoveBlock is cleared when a click or slide is
 * accepted and set again only when that input's work ends, so no second swap starts while blocks
 * move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DuiDuiPeng : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned for every block; it needs a SpriteRenderer and a DuiDuiPengBlock, since the
    /// board sets its sprite and calls SetSelect and OnDelete on it.
    /// </summary>
    public GameObject originalBlock;
    /// <summary>
    /// Only its world position is read, once in Start, as the centre of cell (0, 0).
    /// </summary>
    public GameObject originalPos;
    public GameObject BlockContainer;

    /// <summary>
    /// Number of rows along the first index, stacked upward.
    /// </summary>
    int lineNum = 4;
    /// <summary>
    /// Number of columns along the second index, laid out to the right.
    /// </summary>
    int rowNum = 7;

    Vector3 BlockScale = new Vector3(1.2f, 1.2f, 1);
    Vector3 OriginPos = new Vector3(0, 0, 0);
    /// <summary>
    /// World distance between neighbouring cell centres, used on both axes.
    /// </summary>
    float DisBetweenBlock = 1.0733333f;
    /// <summary>
    /// Cells hold null only inside DeleteBlock, between the destroy of matched blocks and the
    /// refill.
    /// </summary>
    GameObject[,] Blocks;

    /// <summary>
    /// A block's name is its index here as a string, so two blocks match exactly when they show the
    /// same sprite.
    /// </summary>
    public Sprite[] IconSprites;
    /// <summary>
    /// While false, both input handlers return at once and every unlock is skipped, so the current
    /// move finishes with input left locked.
    /// </summary>
    public bool IsGaming = false;
    public bool IsCanMoveBlock = true;

    /// <summary>
    /// Units per second that blocks move toward their cells after a refill.
    /// </summary>
    float BlockFallSpeed = 5;
    // Start is called before the first frame update
    void Start()
    {
        // Must run before CreateBlocks, because every cell position is built from OriginPos.
        OriginPos = originalPos.transform.position;
        CreateBlocks();
        MyEventManager.StartListening("BlockClicked", BlockBeClicked);
        MyEventManager.StartListening("BlockSlided", BlockBeSlide);
    }

    private void BlockBeSlide(GameObject block)
    {
        if(!IsCanMoveBlock || !IsGaming){
            return;
        }
        IsCanMoveBlock = false;
        if (SelectedBlock != null)
            SelectedBlock.GetComponent<DuiDuiPengBlock>().SetSelect(false);
        SelectedBlock = null;
        Vector2Int SliderDir =block.GetComponent<DuiDuiPengBlock>().slideDirection;
        Vector2Int SliderPos = GetBlockPos(block);
        // Grid positions are (row, column) while slideDirection is screen (x, y), so the
        // components are swapped: a slide up (0, 1) adds one row, a slide right (1, 0) adds one
        // column.
        Vector2Int SliderPos2 = SliderPos + new Vector2Int(SliderDir.y, SliderDir.x);
        // A slide off the board edge only unlocks input again.
        if((SliderPos2.x >= lineNum || SliderPos2.x <0)  || (SliderPos2.y >= rowNum || SliderPos2.y < 0))
        {
            if(IsGaming)
                IsCanMoveBlock = true;
            return;
        }
        TryChange(SliderPos, SliderPos2);
    }

    /// <summary>
    /// Block chosen by the first click; cleared after any swap attempt or slide.
    /// </summary>
    GameObject SelectedBlock;
    void BlockBeClicked(GameObject newblock)
    {
        if (!IsCanMoveBlock || !IsGaming) {
            return;
        }
        IsCanMoveBlock = false;
        if (SelectedBlock == null)
        {
            newblock.GetComponent<DuiDuiPengBlock>().SetSelect(true);
            SelectedBlock = newblock;
            if (IsGaming)
                    IsCanMoveBlock = true;
                return;
        }
        //判断能否相邻消除
        Vector2Int pos1 = GetBlockPos(SelectedBlock);
        Vector2Int pos2 = GetBlockPos(newblock);
        // Only orthogonal neighbours swap: same row with columns one apart here, same column with
        // rows one apart below; a diagonal, distant or repeated click instead moves the selection
        // to the new block.
        if (pos1.x == pos2.x && Mathf.Abs(pos1.y - pos2.y) == 1) {
            TryChange(pos1, pos2);
            return;
        }
        if(pos1.y== pos2.y && Mathf.Abs(pos1.x - pos2.x)==1)
        {   
            TryChange(pos1, pos2);
            return;
        }
        SelectedBlock.GetComponent<DuiDuiPengBlock>().SetSelect(false);
        newblock.GetComponent<DuiDuiPengBlock>().SetSelect(true);
        SelectedBlock = newblock;
        if (IsGaming)
            IsCanMoveBlock = true;
    }

    void TryChange(Vector2Int a, Vector2Int b)
    {
        MyEventManager.TriggerEvent("BlockClicked");
        // The swap is tested on a copy of the names, so Blocks stays unchanged unless Change runs.
        if (CheckBlockAfterChange(a, b, out bool[,] deleteBlock))
        {
            StartCoroutine(Change(a, b, deleteBlock));
        }
        else
        {
            // A swap that forms no triple is only animated out and back; the array is never
            // touched.
            StartCoroutine(FakeChange(Blocks[a.x, a.y], Blocks[b.x, b.y]));
        }
    }
    /// <summary>
    /// Slides the two blocks into each other's place and back at 5 units per second, then clears
    /// the selection and unlocks input; MoveTowards lands exactly on its target, which is what lets
    /// the equality checks end each loop.
    /// </summary>
    IEnumerator FakeChange(GameObject ObjA,GameObject ObjB)
    {

        float moveSpeed = 5;
        // Draws ObjA above ObjB while they cross; undone after the return trip.
        ObjA.GetComponent<SpriteRenderer>().sortingOrder += 1;
        Vector3 Aposition = ObjA.transform.position;
        Vector3 Bposition = ObjB.transform.position;
        while (true)
        {
            if (ObjA.transform.position == Bposition && ObjB.transform.position == Aposition)
            {
                break;
            }
            ObjA.transform.position = Vector3.MoveTowards(ObjA.transform.position, Bposition, moveSpeed * Time.deltaTime);
            ObjB.transform.position = Vector3.MoveTowards(ObjB.transform.position, Aposition, moveSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        while (true)
        {
            if (ObjA.transform.position == Aposition && ObjB.transform.position == Bposition)
            {
                break;
            }
            ObjA.transform.position = Vector3.MoveTowards(ObjA.transform.position, Aposition, moveSpeed * Time.deltaTime);
            ObjB.transform.position = Vector3.MoveTowards(ObjB.transform.position, Bposition, moveSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        ObjA.GetComponent<SpriteRenderer>().sortingOrder -= 1;
        if (SelectedBlock != null)
            SelectedBlock.GetComponent<DuiDuiPengBlock>().SetSelect(false);
        SelectedBlock = null;
        if (IsGaming)
            IsCanMoveBlock = true;
    }

    /// <summary>
    /// One-way form used by Change; it leaves the input lock alone because deletion follows.
    /// </summary>
    IEnumerator ChangePos(GameObject ObjA, GameObject ObjB)
    {
        float moveSpeed = 5;
        ObjA.GetComponent<SpriteRenderer>().sortingOrder += 1;
        Vector3 Aposition = ObjA.transform.position;
        Vector3 Bposition = ObjB.transform.position;
        while (true)
        {
            if (ObjA.transform.position == Bposition && ObjB.transform.position == Aposition)
            {
                break;
            }
            ObjA.transform.position = Vector3.MoveTowards(ObjA.transform.position, Bposition, moveSpeed * Time.deltaTime);
            ObjB.transform.position = Vector3.MoveTowards(ObjB.transform.position, Aposition, moveSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        ObjA.GetComponent<SpriteRenderer>().sortingOrder -= 1;
    }
    /// <summary>
    /// Pops a block to 110% of its recorded scale, holds 0.1 s, shrinks it to zero at 3 scale units
    /// per second and destroys it; DeleteBlock and ReCreateAllBlock wait for that destroy.
    /// </summary>
    IEnumerator BolckFadeHandle(GameObject b)
    {
        float originScale = b.GetComponent<DuiDuiPengBlock>().originalScale;
        Vector3 BigScale = new Vector3(originScale * 1.1f, originScale * 1.1f, 1);
        float ScaleSpeed = 3;
        // Runs first so a running selection tween cannot keep resizing the block against the loops
        // below, and so the block ignores further clicks.
        b.GetComponent<DuiDuiPengBlock>().OnDelete();

        while (true)
        {
            if (b.transform.localScale == BigScale)
                break;
            b.transform.localScale = Vector3.MoveTowards(b.transform.localScale, BigScale, ScaleSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.1f);
        while (true)
        {
            if (b.transform.localScale == Vector3.zero)
                break;
            b.transform.localScale = Vector3.MoveTowards(b.transform.localScale, Vector3.zero, ScaleSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        Destroy(b);

    }
    IEnumerator Change(Vector2Int a, Vector2Int b , bool[,] deleteBlock)
    {
        if (SelectedBlock != null)
            SelectedBlock.GetComponent<DuiDuiPengBlock>().SetSelect(false);
        SelectedBlock = null;
        // The objects are read before the swap so ObjA and ObjB are the blocks that started at a
        // and b; the array is swapped after the animation but before DeleteBlock, because
        // deleteBlock was computed for the swapped layout.
        GameObject ObjA = Blocks[a.x, a.y];
        GameObject ObjB = Blocks[b.x, b.y];

        //更改块之间的位置
        yield return StartCoroutine(ChangePos(ObjA, ObjB));
        //更改数组的位置
        Blocks[b.x, b.y] = ObjA;
        Blocks[a.x, a.y] = ObjB;

        //消除方块
        yield return StartCoroutine(DeleteBlock(deleteBlock));

    }
    IEnumerator DeleteBlock(bool[,] deleteBlock)
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Bubble, false);
        //将要应该消除的橙色物体
        List<GameObject> BlockShouldDelete = new List<GameObject>();
        //将要删除object
        for (int i = 0; i < lineNum; i++)
        {
            for (int j = 0; j < rowNum; j++)
            {
                if (deleteBlock[i, j])
                {
                    // Kept in a list because Unity's overloaded == makes a destroyed object
                    // compare equal to null, which the wait loop below tests for.
                    BlockShouldDelete.Add(Blocks[i, j]);
                    StartCoroutine(BolckFadeHandle(Blocks[i, j]));
                }
            }
        }

        while (true)
        {
            bool isVisitAll = true;
            for (int i = 0; i < BlockShouldDelete.Count; i++)
            {
                if (BlockShouldDelete[i] != null)
                {
                    isVisitAll = false; break;
                }
            }
            if (isVisitAll)
                break;
        
            yield return new WaitForEndOfFrame();
        }

        //生成新的方块
        int[] lineNeedAdd = new int[rowNum];
        // Refill, row by row from the bottom (j is the row here, i the column): a null cell pulls
        // its column down by one and a new block takes the top cell. Example: rows 0 and 1 of
        // column 2 deleted; pass one spawns a block drawn at row 4 into row 3, row 0 is still
        // null, so pass two shifts again and spawns one drawn at row 5, leaving the first spawn in
        // row 2 below the second.
        for(int j = 0; j < lineNum; )
        {
            // The same row is scanned again after any shift, since the block moved into it may
            // also be null; j advances only once the row has no gaps.
            bool isDealOk = true;
            for (int i = 0; i < rowNum; i++) {
                if (Blocks[j, i] == null)
                {
                    isDealOk = false;
                    for (int k = j+1; k < lineNum; k++)
                    {
                        Blocks[k-1, i] = Blocks[k, i];
                    }
                    GameObject RandomBlock = CreateRandomBlock();
                    // lineNeedAdd counts spawns per column so each new block starts one cell
                    // higher than the last and falls from above the board.
                    RandomBlock.transform.position = GetBlockPosVec3(lineNum + lineNeedAdd[i], i);
                    lineNeedAdd[i] += 1;
                    Blocks[lineNum - 1, i] = RandomBlock;
                }
            }
            //下标补齐
            if (isDealOk)
            {
                j = j + 1;
            }
        }
        //判断位置
        while (true)
        {
            // Moves every block toward its cell each frame until all sit exactly on their
            // positions.
            bool isVisitAll = true;
            for(int i = 0; i < lineNum; i++)
            {
                for(int j = 0; j < rowNum; j++)
                {
                    GameObject obj = Blocks[i, j];
                    Vector3 posShould = GetBlockPosVec3(i, j);
                    if (obj.transform.position != posShould)
                    {
                        isVisitAll = false;
                        obj.transform.position = Vector3.MoveTowards(obj.transform.position, posShould, Time.deltaTime* BlockFallSpeed);
                    }

                }
            }
            if (isVisitAll)
                break;
            yield return new WaitForEndOfFrame();
        }
        //处理后续
        HandleAfterDelete();
    }
    /// <summary>
    /// Fades out the whole board, waits until every block is destroyed, then builds a fresh board
    /// with CreateBlocks; reached when no swap could form a triple.
    /// </summary>
    IEnumerator ReCreateAllBlock()
    {

        //将要应该消除的橙色物体
        List<GameObject> BlockShouldDelete = new List<GameObject>();
        //将要删除object
        for (int i = 0; i < lineNum; i++)
        {
            for (int j = 0; j < rowNum; j++)
            {
                BlockShouldDelete.Add(Blocks[i, j]);
                StartCoroutine(BolckFadeHandle(Blocks[i, j]));
            }
        }

        while (true)
        {
            bool isVisitAll = true;
            for (int i = 0; i < BlockShouldDelete.Count; i++)
            {
                if (BlockShouldDelete[i] != null)
                {
                    isVisitAll = false; break;
                }
            }
            if (isVisitAll)
                break;
            yield return new WaitForEndOfFrame();
        }
        //创建新的Block
        CreateBlocks();
        //后续处理
        if (IsGaming)
            IsCanMoveBlock = true;

    }
    /// <summary>
    /// Runs after each refill; while triples remain it deletes again without unlocking, so chained
    /// matches clear one wave at a time.
    /// </summary>
    void HandleAfterDelete()
    {
        if (CheckAllBlock(out bool[,] dBlockAll))
        {
            StartCoroutine(DeleteBlock(dBlockAll));
        }
        else if (!CheckCanPlay())
        {
            StartCoroutine(ReCreateAllBlock());
        }
        else
        {
            if (IsGaming)
                IsCanMoveBlock = true;

        }

    }
    //根据第几行第几列求出预制点的位置
    Vector3 GetBlockPosVec3(int i , int j)
    {
        // Example: cell (1, 2) is OriginPos plus 2.1466666 to the right and 1.0733333 up.
        return OriginPos + i * DisBetweenBlock * Vector3.up + j * DisBetweenBlock * Vector3.right;
    }
    /// <summary>
    /// Linear search of the grid; the breaks keep i and j at the hit, and a block not in Blocks
    /// yields (lineNum, rowNum), one past the last cell on both axes.
    /// </summary>
    Vector2Int GetBlockPos(GameObject block)
    {
        int i = 0, j = 0;
        bool isFind = false;
        for (i = 0; i < lineNum; i++)
        {
            for (j = 0; j < rowNum; j++)
            {
                if (block == Blocks[i, j])
                {
                    isFind = true;
                    break;
                }
            }
            if (isFind)
            {
                break;
            }
        }
        return new Vector2Int(i, j);

    }
    private void Update()
    {

    }

    //创建物体
    void CreateBlocks()
    {
        // Called from Start and from ReCreateAllBlock, which has already destroyed the old blocks.
        Blocks = new GameObject[lineNum, rowNum];

        for (int i = 0; i < lineNum; i++)
        {
            for (int j = 0; j < rowNum; j++)
            {
                int indec = Random.Range(0, IconSprites.Length);
                // The two cells to the left and the two below are already filled, so a candidate
                // that would complete a run of three with them is bumped to the next index,
                // wrapping; both directions are rechecked after each bump, so a new board starts
                // with no triples.
                while (true)
                {
                    if (j > 1 && Blocks[i, j - 1].name == Blocks[i, j - 2].name && Blocks[i, j - 1].name == indec.ToString())
                    {
                        indec = (indec + 1) % IconSprites.Length;
                    }
                    else if (i > 1 && Blocks[i - 1, j].name == Blocks[i - 2, j].name && Blocks[i - 1, j].name == indec.ToString())
                    {
                        indec = (indec + 1) % IconSprites.Length;
                    }
                    else
                    {
                        break;
                    }
                }
                

                GameObject newblock = Instantiate(originalBlock);
                newblock.GetComponent<SpriteRenderer>().sprite = IconSprites[indec];
                // The sprite index stored as the name is what every match check compares.
                newblock.name = indec.ToString();
                newblock.transform.position = OriginPos + i * DisBetweenBlock * Vector3.up + j * DisBetweenBlock * Vector3.right;
                Blocks[i, j] = newblock;
                
                newblock.transform.SetParent(BlockContainer.transform,true);
            }
        }
    }

    //创建随机方块
    GameObject CreateRandomBlock()
    {
        // No run check here, so refills can form triples, which HandleAfterDelete then clears; the
        // caller sets the position.
        int indec = Random.Range(0, IconSprites.Length);

        GameObject newblock = Instantiate(originalBlock);
        newblock.GetComponent<SpriteRenderer>().sprite = IconSprites[indec];
        newblock.name = indec.ToString();


        newblock.transform.SetParent(BlockContainer.transform,true);
        return newblock;

    }

    //判断当前图像能否产生消除
    bool CheckCanPlay()
    {
        // Tries swapping each cell with the one above and the one to its right, which covers every
        // neighbouring pair once (3 × 7 + 4 × 6 = 45 swaps on a 4 by 7 board), and stops at the
        // first swap that matches.
        bool isFind = false;
        //判断每个块所有交换方法  使用checkblockafterchange
        for (int i = 0; i < lineNum; i++)
        {
            for (int j = 0; j < rowNum; j++)
            {
                bool[,] _;
                if (i < lineNum-1) {
                    Vector2Int pos1 = new Vector2Int(i, j);
                    Vector2Int pos2 = new Vector2Int(i + 1, j);
                    if(CheckBlockAfterChange(pos1, pos2, out _))
                    {
                        isFind=true;
                        break;
                    }
                }
                if (j < rowNum-1) {
                    Vector2Int pos1 = new Vector2Int(i, j);
                    Vector2Int pos2 = new Vector2Int(i, j + 1);
                    if (CheckBlockAfterChange(pos1, pos2, out _))
                    {
                        isFind = true;
                        break;
                    }
                }
            }
            if (isFind)
                break;
        }
        return isFind;
    }

    //改变方块之后判断能否产生消除
    bool CheckBlockAfterChange(Vector2Int a, Vector2Int b, out bool[,] DBlocks)
    {
        // Works on a scratch grid of names with a and b swapped, and scans the whole board, so a
        // triple anywhere counts, not only one through a or b.
        bool isCanSolve = false;
        bool[,] deleteBlocks = new bool[lineNum, rowNum];
        string[,] newBlocks = new string[lineNum, rowNum];
        //初始化
        for (int i = 0; i < lineNum; i++)
        {
            for (int j = 0; j < rowNum; j++)
            {
                newBlocks[i, j] = Blocks[i, j].name;
            }
        }
        //互换交换的两个物体
        string tmp = newBlocks[a.x, a.y];
        newBlocks[a.x, a.y] = newBlocks[b.x, b.y];
        newBlocks[b.x, b.y] = tmp;

        // Each triple marks its three cells, and longer runs are covered by overlapping triples: a
        // run in columns 0 to 3 is found at j = 0 and j = 1, marking all four; a cell in both a
        // row run and a column run is marked once.
        for (int i = 0; i < lineNum; i++)
        {
            for (int j = 0; j < rowNum; j++)
            {
                //判断横排
                if (i < lineNum - 2 && newBlocks[i, j] == newBlocks[i + 1, j] && newBlocks[i, j] == newBlocks[i + 2, j])
                {
                    deleteBlocks[i, j] = true;
                    deleteBlocks[i + 1, j] = true;
                    deleteBlocks[i + 2, j] = true;
                    isCanSolve = true;
                }
                //判断列
                if (j < rowNum - 2 && newBlocks[i, j] == newBlocks[i, j + 1] && newBlocks[i, j] == newBlocks[i, j + 2])
                {
                    deleteBlocks[i, j] = true;
                    deleteBlocks[i, j + 1] = true;
                    deleteBlocks[i, j + 2] = true;
                    isCanSolve = true;
                }
            }
        }

        // The mask is returned even when nothing matched, in which case every entry is false.
        DBlocks = deleteBlocks;
        return isCanSolve;
    }
    //判断所有方块 返回true表示需要消除
    bool CheckAllBlock(out bool[,] dblock)
    {
        // Same scan as CheckBlockAfterChange, on the live names and with no swap.
        bool isFind = false;
        bool[,] deleteBlocks = new bool[lineNum, rowNum];
        for (int i = 0; i < lineNum; i++)
        {
            for (int j = 0; j < rowNum; j++)
            {
                //判断横排
                if (i < lineNum - 2 && Blocks[i, j].name == Blocks[i + 1, j].name && Blocks[i, j].name == Blocks[i + 2, j].name)
                {
                    deleteBlocks[i, j] = true;
                    deleteBlocks[i + 1, j] = true;
                    deleteBlocks[i + 2, j] = true;
                    isFind = true;
                }
                //判断列
                if (j < rowNum - 2 && Blocks[i, j].name == Blocks[i, j + 1].name && Blocks[i, j].name == Blocks[i, j + 2].name)
                {
                    deleteBlocks[i, j] = true;
                    deleteBlocks[i, j + 1] = true;
                    deleteBlocks[i, j + 2] = true;
                    isFind = true;
                }

            }
        }
        dblock = deleteBlocks;
        return isFind;
    }
}
