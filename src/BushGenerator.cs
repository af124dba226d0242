/*
 * Builds a field of bushes, rocks and trees as children of this component, in diagonal lines on
 * either side. GenerateBush runs GenerateLeft and then GenerateRight. Each creates one container
 * per line and fills it with two staggered columns of m_Height cells. It then adds a sized
 * collider, an end piece on the last line, and weed decorations. Each cell's (column, row) key is
 * looked up in the static ROCK and TREE tables to choose a prefab, with a random bush as the
 * fallback, and cells on each side's first line get their sprite color set to white.
 */
using UnityEngine;
using System.Collections.Generic;

public class BushGenerator : MonoBehaviour
{
    /// <summary>
    /// Selects which of the two weed prefabs a BushWeeds entry instantiates; both generators switch
    /// on exactly these two values.
    /// </summary>
    public enum Type
    {
        WEEDS4,
        WEEDS5,
    }

    /// <summary>
    /// Weed decorations for one line: type, position and rotation are parallel lists read by the
    /// same index, so position and rotation need at least as many entries as type. Rotation holds
    /// Euler angles in degrees.
    /// </summary>
    [System.Serializable]
    public class BushWeeds
    {
        public List<Type> type;
        public List<Vector3> position;
        public List<Vector3> rotation;
    }

    private static string PREFAB_NAME = "BushGenerator";

    /// <summary>
    /// Number of lines built on each side. Each line holds two grid columns, so the left side
    /// covers ten columns and the right side eight. Their sum is also the minimum size of
    /// m_BushWeeds, because the right side reads entries after the left ones.
    /// </summary>
    private static int LEFT_LINE_COUNT = 5;
    private static int RIGHT_LINE_COUNT = 4;

    /// <summary>
    /// Grid steps in local units: each row along a column moves WIDTH_OFFSET in x and HEIGHT_OFFSET
    /// in y, and moving one line over shifts by two of each.
    /// </summary>
    private static int HEIGHT_OFFSET = 1;
    private static int WIDTH_OFFSET = 2;

    [SerializeField]
    private GameObject m_Bush1;
    [SerializeField]
    private GameObject m_Bush2;
    [SerializeField]
    private GameObject m_Bush3;
    [SerializeField]
    private GameObject m_FieldRock;
    [SerializeField]
    private GameObject m_FieldTree1;
    [SerializeField]
    private GameObject m_FieldTree2;
    [SerializeField]
    private GameObject m_FieldTree3;
    [SerializeField]
    private GameObject m_Collider;
    [SerializeField]
    private BoxCollider m_ColliderBox;

    /// <summary>
    /// Cells per column. Rows are looked up from 32 upward, so the default 24 covers rows 32 to 55,
    /// the range the tables use.
    /// </summary>
    [SerializeField]
    private int m_Height = 24;

    [SerializeField]
    private int m_LeftStartIndex = 25;
    [SerializeField]
    private int m_RightStartIndex = 30;

    /// <summary>
    /// Local origin of each side's grid; cell and collider positions are offsets from these.
    /// </summary>
    [SerializeField]
    private Vector2 m_StartPosLeft = Vector2.zero;
    [SerializeField]
    private Vector2 m_StartPosRight = Vector2.zero;

    /// <summary>
    /// Prefab and local position for the extra object added only to the last left line; the Right
    /// pair does the same for the last right line.
    /// </summary>
    [SerializeField]
    private GameObject m_BushListLastLeft;
    [SerializeField]
    private Vector3 m_BushListLastLeftPos;

    [SerializeField]
    private GameObject m_BushListLastRight;
    [SerializeField]
    private Vector3 m_BushListLastRightPos;

    [SerializeField]
    private GameObject m_BushWeeds4;
    [SerializeField]
    private GameObject m_BushWeeds5;

    /// <summary>
    /// One entry per line: indices 0 to 4 serve the left lines and 5 to 8 the right lines.
    /// </summary>
    [SerializeField]
    private List<BushWeeds> m_BushWeeds = new List<BushWeeds>();

    /// <summary>
    /// Grid cells, as (column, row), that get a rock instead of a bush. Cells are checked against
    /// ROCK, TREE1, TREE2 and TREE3 in that order, so a cell listed in more than one table takes
    /// the first match.
    /// </summary>
    static List<Vector2Int> ROCK = new List<Vector2Int>()
    {
        new Vector2Int(3, 32),
        new Vector2Int(9, 32),
        new Vector2Int(1, 33),
        new Vector2Int(4, 33),
        new Vector2Int(5, 34),
        new Vector2Int(8, 36),
        new Vector2Int(6, 37),
        new Vector2Int(1, 39),
        new Vector2Int(9, 39),
        new Vector2Int(6, 42),
        new Vector2Int(9, 43),
        new Vector2Int(3, 45),
        new Vector2Int(0, 46),
        new Vector2Int(4, 46),
        new Vector2Int(7, 46),
        new Vector2Int(1, 49),
        new Vector2Int(3, 50),
        new Vector2Int(6, 50),
        new Vector2Int(0, 51),
        new Vector2Int(4, 51),
        new Vector2Int(2, 52),
        new Vector2Int(9, 53),
        new Vector2Int(5, 54),
        new Vector2Int(1, 55),
        new Vector2Int(8, 55),

        new Vector2Int(19, 33),
        new Vector2Int(12, 34),
        new Vector2Int(14, 37),
        new Vector2Int(17, 39),
        new Vector2Int(20, 39),
        new Vector2Int(11, 40),
        new Vector2Int(11, 42),
        new Vector2Int(19, 43),
        new Vector2Int(12, 45),
        new Vector2Int(15, 46),
        new Vector2Int(19, 46),
        new Vector2Int(11, 48),
        new Vector2Int(18, 48),
        new Vector2Int(13, 50),
        new Vector2Int(15, 52),
        new Vector2Int(12, 54),
        new Vector2Int(17, 54),

        new Vector2Int(20, 32),
        new Vector2Int(26, 32),
        new Vector2Int(24, 33),
        new Vector2Int(28, 34),
        new Vector2Int(22, 36),
        new Vector2Int(25, 37),
        new Vector2Int(28, 37),
        new Vector2Int(24, 38),
        new Vector2Int(27, 40),
        new Vector2Int(21, 42),
        new Vector2Int(24, 43),
        new Vector2Int(28, 44),
        new Vector2Int(26, 45),
        new Vector2Int(22, 46),
        new Vector2Int(24, 47),
        new Vector2Int(28, 47),
        new Vector2Int(26, 49),
        new Vector2Int(22, 50),
        new Vector2Int(27, 50),
        new Vector2Int(24, 51),
        new Vector2Int(25, 52),
        new Vector2Int(28, 52),
        new Vector2Int(21, 54),
        new Vector2Int(24, 54),
        new Vector2Int(27, 55),
    };

    /// <summary>
    /// Cells that get the first tree prefab, checked after ROCK.
    /// </summary>
    static List<Vector2Int> TREE1 = new List<Vector2Int>()
    {
        new Vector2Int(24, 32),
        new Vector2Int(9, 33),
        new Vector2Int(21, 33),
        new Vector2Int(28, 33),
        new Vector2Int(18, 34),
        new Vector2Int(5, 35),
        new Vector2Int(24, 36),
        new Vector2Int(28, 36),
        new Vector2Int(25, 38),
        new Vector2Int(4, 40),
        new Vector2Int(6, 40),
        new Vector2Int(9, 46),
        new Vector2Int(11, 46),
        new Vector2Int(17, 46),
        new Vector2Int(26, 47),
        new Vector2Int(19, 48),
        new Vector2Int(22, 48),
        new Vector2Int(28, 50),
        new Vector2Int(21, 51),
        new Vector2Int(9, 52),
        new Vector2Int(12, 52),
        new Vector2Int(20, 53),
        new Vector2Int(14, 54),
        new Vector2Int(16, 54),
        new Vector2Int(0, 55),
        new Vector2Int(11, 55),
        new Vector2Int(21, 55),
        new Vector2Int(26, 55),
    };
    /// <summary>
    /// Cells that get the second tree prefab, checked after ROCK and TREE1.
    /// </summary>
    static List<Vector2Int> TREE2 = new List<Vector2Int>()
    {
        new Vector2Int(1, 32),
        new Vector2Int(12, 32),
        new Vector2Int(3, 33),
        new Vector2Int(5, 33),
        new Vector2Int(26, 33),
        new Vector2Int(7, 34),
        new Vector2Int(11, 35),
        new Vector2Int(0, 37),
        new Vector2Int(3, 38),
        new Vector2Int(16, 38),
        new Vector2Int(20, 38),
        new Vector2Int(22, 39),
        new Vector2Int(27, 39),
        new Vector2Int(19, 41),
        new Vector2Int(20, 43),
        new Vector2Int(28, 45),
        new Vector2Int(2, 46),
        new Vector2Int(5, 46),
        new Vector2Int(24, 46),
        new Vector2Int(14, 47),
        new Vector2Int(7, 50),
        new Vector2Int(24, 50),
        new Vector2Int(5, 51),
        new Vector2Int(18, 51),
        new Vector2Int(26, 51),
        new Vector2Int(27, 53),
        new Vector2Int(2, 55),
    };
    /// <summary>
    /// Cells that get the third tree prefab, checked last before the bush fallback.
    /// </summary>
    static List<Vector2Int> TREE3 = new List<Vector2Int>()
    {
        new Vector2Int(22, 35),
        new Vector2Int(2, 36),
        new Vector2Int(14, 36),
        new Vector2Int(7, 37),
        new Vector2Int(9, 38),
        new Vector2Int(9, 40),
        new Vector2Int(1, 41),
        new Vector2Int(15, 41),
        new Vector2Int(24, 41),
        new Vector2Int(28, 41),
        new Vector2Int(12, 42),
        new Vector2Int(15, 44),
        new Vector2Int(0, 45),
        new Vector2Int(7, 45),
        new Vector2Int(22, 45),
        new Vector2Int(0, 49),
        new Vector2Int(3, 49),
        new Vector2Int(12, 49),
        new Vector2Int(9, 50),
        new Vector2Int(15, 50),
        new Vector2Int(1, 52),
        new Vector2Int(5, 53),
        new Vector2Int(24, 53),
        new Vector2Int(7, 55)
    };

    /// <summary>
    /// Entry point: builds all left lines, then all right lines. Each call instantiates a new set
    /// of children and does not remove existing ones.
    /// </summary>
    public void GenerateBush()
    {
        GenerateLeft();

        GenerateRight();
    }

    private void GenerateLeft()
    {
        // One pass per left line j. Lines step toward lower grid columns: 9 and 8 for j=0, down to
        // 1 and 0 for j=4.
        for (int j = 0; j < LEFT_LINE_COUNT; j++)
        {
            // Container for this line; every cell, the collider, the end piece and the weeds are
            // parented here.
            GameObject bush_list = new GameObject();
            bush_list.name = "BushList" + (j + m_LeftStartIndex);
            bush_list.transform.parent = this.transform;
            bush_list.transform.localPosition = Vector3.zero;

            for (int i = 0; i < m_Height; i++)
            {
                GameObject fieldObject = null;

                // Grid key for this cell is column 9-2j, row 32+i; for j=1, i=3 that is (7, 35).
                Vector2Int vec = new Vector2Int(9 + (j * -2), 32 + i);
                if(ROCK.Contains(vec)) {
                    fieldObject = _GenerateFieldRock(j);
                }
                else if (TREE1.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree1(j);
                }
                else if (TREE2.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree2(j);
                }
                else if (TREE3.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree3(j);
                }
                else
                {
                    fieldObject = _GenerateBush(j);
                }

                fieldObject.transform.parent = bush_list.transform;
                // Each row moves 2 in x and 1 in y, and each line shifts x by -4 and y by +2.
                // Example j=1, i=0: x = start.x - 4, y = start.y + 2, z = start.y + 3.
                float x = m_StartPosLeft.x + ((j * -2) - 0) * WIDTH_OFFSET + i * WIDTH_OFFSET;
                float y = m_StartPosLeft.y + ((j * 2) - 0) * HEIGHT_OFFSET + i * HEIGHT_OFFSET;
                // Depth follows y, offset by one.
                float z = y + 1.0f;
                fieldObject.transform.localPosition = new Vector3(x, y, z);
                // Instantiate appends "(Clone)" to copied names; stripping it leaves the prefab's
                // name.
                fieldObject.name = fieldObject.name.Replace("(Clone)", string.Empty);

            }
            // Second column of the line, one grid column lower (8-2j). At the same i it sits 2
            // lower in x and 1 higher in y than the first column, so the two columns interleave.
            for (int i = 0; i < m_Height; i++)
            {
                GameObject fieldObject = null;

                Vector2Int vec = new Vector2Int(8 + (j * -2), 32 + i);
                if (ROCK.Contains(vec))
                {
                    fieldObject = _GenerateFieldRock(j);
                }
                else if (TREE1.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree1(j);
                }
                else if (TREE2.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree2(j);
                }
                else if (TREE3.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree3(j);
                }
                else
                {
                    fieldObject = _GenerateBush(j);
                }

                fieldObject.transform.parent = bush_list.transform;
                float x = m_StartPosLeft.x + ((j * -2) - 1) * WIDTH_OFFSET + i * WIDTH_OFFSET;
                float y = m_StartPosLeft.y + ((j * 2) + 1) * HEIGHT_OFFSET + i * HEIGHT_OFFSET;
                float z = y + 1.0f;
                fieldObject.transform.localPosition = new Vector3(x, y, z);
                fieldObject.name = fieldObject.name.Replace("(Clone)", string.Empty);
            }

            // One collider per line. With m_Height 24, x = start.x + 24 - 4j and y = start.y + 14
            // + 2j, because m_Height / 2 is integer division (12) plus two height steps.
            GameObject collider = Instantiate(m_Collider);
            collider.transform.parent = bush_list.transform;
            float colx = m_StartPosLeft.x + m_Height + (j * -2) * WIDTH_OFFSET;
            float coly = m_StartPosLeft.y + (m_Height / 2 + HEIGHT_OFFSET * 2) + (j * 2) * HEIGHT_OFFSET;
            collider.transform.localPosition = new Vector3(colx, coly, 0.0f);
            collider.name = collider.name.Replace("(Clone)", string.Empty);
            BoxCollider comp = collider.GetComponent<BoxCollider>();
            // Collider length scales with column length: 24 cells give 55.92 along x, while y and
            // z stay at 4 and 10.
            comp.size = new Vector3(m_Height * 2.33f, 4, 10);

            // Only the final left line (j = 4) gets the end piece, placed at the configured local
            // position rather than a computed one.
            if (j == LEFT_LINE_COUNT - 1)
            {
                GameObject last;
                last = Instantiate(m_BushListLastLeft);
                last.transform.parent = bush_list.transform;
                last.transform.localPosition = m_BushListLastLeftPos;
                last.name = "BushListLast";
            }

            // Left lines use weed entries 0 to 4 by line index.
            BushWeeds weeds = m_BushWeeds[j];
            for (int i = 0; i < weeds.type.Count; i++)
            {
                GameObject setter = null;
                // Prefab comes from the entry's type; position and rotation come from the same
                // index in the parallel lists.
                switch (weeds.type[i])
                {
                    case Type.WEEDS4: setter = Instantiate(m_BushWeeds4); break;
                    case Type.WEEDS5: setter = Instantiate(m_BushWeeds5); break;
                }
                setter.transform.parent = bush_list.transform;
                setter.transform.localPosition = weeds.position[i];
                setter.transform.localRotation = Quaternion.Euler(weeds.rotation[i]);
                setter.transform.name = "BushWeeds";
            }
        }
    }

    private void GenerateRight()
    {
        // Right lines step toward higher grid columns: 21 and 22 for j=0, up to 27 and 28 for j=3.
        for (int j = 0; j < RIGHT_LINE_COUNT; j++)
        {
            GameObject bush_list = new GameObject();
            bush_list.name = "BushList" + (j + m_RightStartIndex);
            bush_list.transform.parent = this.transform;
            bush_list.transform.localPosition = Vector3.zero;

            for (int i = 0; i < m_Height; i++)
            {
                GameObject fieldObject = null;

                Vector2Int vec = new Vector2Int(21 + (j * 2), 32 + i);
                if (ROCK.Contains(vec))
                {
                    fieldObject = _GenerateFieldRock(j);
                }
                else if (TREE1.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree1(j);
                }
                else if (TREE2.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree2(j);
                }
                else if (TREE3.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree3(j);
                }
                else
                {
                    fieldObject = _GenerateBush(j);
                }
                
                fieldObject.transform.parent = bush_list.transform;
                // Mirror of the left layout: each line shifts x by +4 and y by -2. Example j=2,
                // i=0: x = start.x + 8, y = start.y - 4, z = start.y - 3.
                float x = m_StartPosRight.x + ((j * 2) - 0) * WIDTH_OFFSET + i * WIDTH_OFFSET;
                float y = m_StartPosRight.y + ((j * -2) - 0) * HEIGHT_OFFSET + i * HEIGHT_OFFSET;
                float z = y + 1.0f;
                fieldObject.transform.localPosition = new Vector3(x, y, z);
                fieldObject.name = fieldObject.name.Replace("(Clone)", string.Empty);
            }
            for (int i = 0; i < m_Height; i++)
            {
                GameObject fieldObject = null;

                Vector2Int vec = new Vector2Int(22 + (j * 2), 32 + i);
                if (ROCK.Contains(vec))
                {
                    fieldObject = _GenerateFieldRock(j);
                }
                else if (TREE1.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree1(j);
                }
                else if (TREE2.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree2(j);
                }
                else if (TREE3.Contains(vec))
                {
                    fieldObject = _GenerateFieldTree3(j);
                }
                else
                {
                    fieldObject = _GenerateBush(j);
                }

                fieldObject.transform.parent = bush_list.transform;
                // Second column is grid column 22+2j. At the same i it sits 2 further in x and 1
                // lower in y than the first column.
                float x = m_StartPosRight.x + ((j * 2) + 1) * WIDTH_OFFSET + i * WIDTH_OFFSET;
                float y = m_StartPosRight.y + ((j * -2) - 1) * HEIGHT_OFFSET + i * HEIGHT_OFFSET;
                float z = y + 1.0f;
                Debug.Log(x + " " + y);
                fieldObject.transform.localPosition = new Vector3(x, y, z);
                fieldObject.name = fieldObject.name.Replace("(Clone)", string.Empty);
            }

            GameObject collider = Instantiate(m_Collider);
            collider.transform.parent = bush_list.transform;
            // With m_Height 24, x = start.x + 24 + 4j + 2 and y = start.y + 14 - 2j - 1, mirroring
            // the left collider with a one-step offset.
            float colx = m_StartPosRight.x + m_Height + (j * 2) * WIDTH_OFFSET + WIDTH_OFFSET;
            float coly = m_StartPosRight.y + (m_Height / 2 + HEIGHT_OFFSET * 2) + (j * -2) * HEIGHT_OFFSET - HEIGHT_OFFSET;
            collider.transform.localPosition = new Vector3(colx, coly, 0.0f);
            collider.name = collider.name.Replace("(Clone)", string.Empty);
            BoxCollider comp = collider.GetComponent<BoxCollider>();
            comp.size = new Vector3(m_Height * 2.33f, 4, 10);

            // Only the final right line (j = 3) gets the right-side end piece.
            if (j == RIGHT_LINE_COUNT - 1)
            {
                GameObject last;
                last = Instantiate(m_BushListLastRight);
                last.transform.parent = bush_list.transform;
                last.transform.localPosition = m_BushListLastRightPos;
                last.name = "BushListLast";
            }


            // Right lines read the weed entries after the five left ones, indices 5 to 8.
            BushWeeds weeds = m_BushWeeds[j + LEFT_LINE_COUNT];
            for (int i = 0; i < weeds.type.Count; i++)
            {
                GameObject setter = null;
                switch (weeds.type[i])
                {
                    case Type.WEEDS4: setter = Instantiate(m_BushWeeds4); break;
                    case Type.WEEDS5: setter = Instantiate(m_BushWeeds5); break;
                }
                setter.transform.parent = bush_list.transform;
                setter.transform.localPosition = weeds.position[i];
                setter.transform.localRotation = Quaternion.Euler(weeds.rotation[i]);
                setter.transform.name = "BushWeeds";
            }
        }
    }


    private GameObject _GenerateBush(int index)
    {
        GameObject gen = null;
        switch (Random.Range(0, 3))
        {
            case 0: gen = Instantiate(m_Bush1);break;
            case 1: gen = Instantiate(m_Bush2);break;
            case 2: gen = Instantiate(m_Bush3);break;
        }

        if(index == 0)
        {
            exSprite comp = gen.GetComponent<exSprite>();
            comp.color = Color.white;
        }

        return gen;
    }

    /// <summary>
    /// Picks one of the three tree prefabs at random, with no line-based coloring.
    /// </summary>
    private GameObject GenerateTree()
    {
        GameObject gen = null;
        switch (Random.Range(0, 3))
        {
            case 0: gen = Instantiate(m_FieldTree1);break;
            case 1: gen = Instantiate(m_FieldTree2);break;
            case 2: gen = Instantiate(m_FieldTree3);break;
        }

        return gen;
    }

    private GameObject _GenerateFieldRock(int index)
    {
        GameObject gen = Instantiate(m_FieldRock);

        if (index == 0)
        {
            foreach (Transform t in gen.transform)
            {
                exSprite comp = t.GetComponent<exSprite>();
                comp.color = Color.white;
            }
        }

        return gen;
    }

    /// <summary>
    /// Same as the rock variant, using the first tree prefab.
    /// </summary>
    private GameObject _GenerateFieldTree1(int index)
    {
        GameObject gen = Instantiate(m_FieldTree1);

        if (index == 0)
        {
            foreach (Transform t in gen.transform)
            {
                exSprite comp = t.GetComponent<exSprite>();
                comp.color = Color.white;
            }
        }

        return gen;
    }

    /// <summary>
    /// Same as the rock variant, using the second tree prefab.
    /// </summary>
    private GameObject _GenerateFieldTree2(int index)
    {
        GameObject gen = Instantiate(m_FieldTree2);

        if (index == 0)
        {
            foreach (Transform t in gen.transform)
            {
                exSprite comp = t.GetComponent<exSprite>();
                comp.color = Color.white;
            }
        }

        return gen;
    }
    /// <summary>
    /// Same as the rock variant, using the third tree prefab.
    /// </summary>
    private GameObject _GenerateFieldTree3(int index)
    {
        GameObject gen = Instantiate(m_FieldTree3);

        if (index == 0)
        {
            foreach (Transform t in gen.transform)
            {
                exSprite comp = t.GetComponent<exSprite>();
                comp.color = Color.white;
            }
        }

        return gen;
    }
}
