/*
 * Drives a scrolling side-view level. Each frame it extends background and road strips ahead of
 * the player, slides them and spawned obstacles left, and returns anything far behind to the
 * GameCenter pool. The 召唤器 requests obstacles through SpawnObstacle, and each one appears after
 * SpawnDelay through a GameCenter timer. Once the obstacle list is empty and the 召唤器 has stopped,
 * a second stage starts once: mud road pieces are chained and hooked into ExtraSpawnRoad, and a
 * coroutine keeps spawning a 恶魔兽 whenever none is counted. Awake reads GameCenter.instance, so
 * GameCenter's Awake must run first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapSpawn : MonoBehaviour
{
    readonly Vector3 BeginPos = Vector3.zero;
    int NextMiles = 0;
    /// <summary>
    /// Map pieces of the current collection, keyed by name. AllBackGround holds the spawned
    /// instances under the same key in spawn order, so its last entry is the farthest right.
    /// </summary>
    Dictionary<string, A_Map> All_Map = new Dictionary<string, A_Map>();
    public float MapSpeed = 8;
    int RoadCount = 0;
    Dictionary<string, List<Transform>> AllBackGround = new Dictionary<string, List<Transform>>();
    public List<MapCollection> All_Map_Inspector_Collection;
    List<Transform> ObstacleList = new List<Transform>();
    List<Transform> MudRoadMove = new List<Transform>();
    List<Transform> willdelete = new List<Transform>();
    public int NextObstacle =0;
    MapCollection NowMapCollection;
    public int SpawnMapId;
    public List<obstacle> obstacle;
    public 恶魔兽 恶魔兽_;
    public Transform 恶魔兽SpawnPos;
    public List<int> 恶魔兽Skill;
    string EventID;
    public bool Second_Stage = false;
    /// <summary>
    /// Empty until the second stage; after that, each new background piece also adds a mud piece
    /// and may recycle the oldest one.
    /// </summary>
    GameCenter.NormalAction ExtraSpawnRoad;
    public float SpawnDelay = 0f;
    public List<GameObject> MudRoad;
    public int 恶魔兽数量 = 0;
    public int level;
    public GameObject SpawnFx;
    private void Awake()
    {
        EventID = GameCenter.instance.召唤器.EventID;
        BeginSpawn(SpawnMapId);
    }
    void Update()
    {
        if (GameCenter.instance)
        {
            SpawnRoad();
            RoadMove();
            RemoveSpawned();
            ObstacleMove();
            RemoveObstacleList();
        }
    }
    void ReplaceMap()
    {
        BeginSpawn(SpawnMapId++);
    }
    /// <summary>
    /// Switches to the collection at id, clears both tables, and places one instance of each map at
    /// its prefab position, shifted five units left and left again by the player's x.
    /// </summary>
    void BeginSpawn(int id = 0)
    {
        NowMapCollection = All_Map_Inspector_Collection[id];
        All_Map.Clear();
        AllBackGround.Clear();
            foreach (var item in NowMapCollection.Maplist)
            {
                All_Map.Add(item.name, item);
                AllBackGround.Add(item.name, new List<Transform>() { GameCenter.instance.GetObject(All_Map[item.name].map, Vector3.left * GameCenter.instance.Player.M_Transform.position.x + Vector3.left * 5 + All_Map[item.name].map.transform.position, Quaternion.identity).transform });
            }
        
    }
    void SpawnRoad()
    {

        if (GameCenter.instance&&GameCenter.instance.Player.Alive())
        {
                foreach (var Bg in AllBackGround)
                {
                    // Measures the gap from the farthest piece to the player. While the gap is
                    // within SpwanDistance, count + 2 pieces are chained on. For example, distance
                    // 3 with SpwanDistance 10 gives count 0 and two pieces; distance -12 floors to
                    // -2, giving count 2 and four pieces.
                    var distance = Bg.Value[Bg.Value.Count - 1].position.x - GameCenter.instance.Player.M_Transform.position.x;


                    int count = Mathf.Abs((int)Mathf.Floor(distance / All_Map[Bg.Key].SpwanDistance));
                    //理解为向下舍入为整数
                    if (distance <= All_Map[Bg.Key].SpwanDistance)
                    {
                        for (int i = 0; i < count + 2; i++)
                        {
                            // Each new piece sits after the previous one by AddDistance, plus a
                            // random x jitter between RandomDistance.x and RandomDistance.y.
                            Vector3 position = Bg.Value[Bg.Value.Count - 1].position + All_Map[Bg.Key].AddDistance + Vector3.right * Random.Range(All_Map[Bg.Key].RandomDistance.x, All_Map[Bg.Key].RandomDistance.y);
                            Bg.Value.Add(GameCenter.instance.GetObject(All_Map[Bg.Key].map, position, Quaternion.identity).transform);
                        ExtraSpawnRoad?.Invoke();

                        }
                    }

                }

           




        }
    }

    /// <summary>
    /// Deferred by SpawnDelay through a GameCenter timer. noOver is read when the timer expires, so
    /// a request made just before the 召唤器 clears it spawns nothing. The obstacle appears at a fixed
    /// base point, six units right, plus its own SpawnOffset.
    /// </summary>
    public void SpawnObstacle()
    {
        GameCenter.instance.AddTimingAction(SpawnDelay, null,
         () =>
        {

            if (GameCenter.instance.召唤器.noOver)
            {
                int index = Random.Range(0, obstacle.Count);

                if (UnityEngine.Random.Range(0,2)==1)
                    ObstacleList.Add(GameCenter.instance.GetObject(obstacle[index].M_Gameobjct, new Vector3(-5.23f, -3.295f, -2.6f)+Vector3.right*6+ obstacle[index].SpawnOffset, Quaternion.identity).transform);
                else
                    ObstacleList.Add(GameCenter.instance.GetObject(obstacle[index].M_Gameobjct, new Vector3(-5.23f, -3.295f, -2.6f) +Vector3.right*6 +obstacle[index].SpawnOffset, Quaternion.identity).transform);


            }
        });
    }
    void ObstacleMove()
    {
        if (GameCenter.instance.Player.Alive())
        {
            foreach (var Ob in ObstacleList)
            {
                // Obstacles use the first map's MoveSpeed_Player, so they keep pace with that
                // layer. Speed grows with the square of MapSpeed: MapSpeed 8 with a factor of 0.5
                // gives 32 units per second.
                Ob.Translate(Vector3.left * (MapSpeed * MapSpeed) * NowMapCollection.Maplist[0].MoveSpeed_Player * Time.deltaTime);
            }
        }
    }
    /// <summary>
    /// Sets NextObstacle. The first queued 恶魔兽Skill takes priority. Otherwise it comes from the
    /// names of obstacles still right of x -6.67, where the last match in list order wins and
    /// unknown names leave it unchanged. At most one obstacle past x -20 is recycled per frame.
    /// </summary>
    void RemoveObstacleList()
    {
        if (恶魔兽Skill.Count > 0)
        {
            NextObstacle = 恶魔兽Skill[0];
        }
        else if (ObstacleList.Count > 0)
        {
            if (ObstacleList[0].position.x < -20)
            {
                GameCenter.instance.PutObject(ObstacleList[0].gameObject);
                ObstacleList.RemoveAt(0);
            }

            foreach (var obstacle in ObstacleList)
            {
                if (obstacle.position.x > -6.67f)
                {
                    switch (obstacle.name)
                    {
                        case "石头":
                            NextObstacle = 0;
                            break;
                        case "悬崖":
                            NextObstacle = 1;
                            break;
                        case "水":
                            NextObstacle = 2;
                            break;
                    }
                }



            }
        }

        // The second stage starts only when no obstacles remain and the 召唤器 has stopped;
        // Second_Stage keeps it from repeating.
        if (ObstacleList.Count <= 0 && !GameCenter.instance.召唤器.noOver && !Second_Stage)
        {
            Second_Stage = true;
            GameCenter.instance.Player.Run();
            GameCenter.instance.Player2.rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;
            SpawnMudRoadBegin();
           
        }
    }
    void SpawnMudRoadBegin()
    {
            // The first piece, MudRoad[0], lands 20 units right of Player2. Three MudRoad[1]
            // pieces follow in 14.3-unit steps, at 34.3, 48.6 and 62.9 relative to Player2.
            MudRoadMove.Add(GameCenter.instance.GetObject(MudRoad[0], GameCenter.instance.Player2.M_Transform.position + Vector3.right*20, Quaternion.identity).transform);
            SpawnMudRoad();
            SpawnMudRoad();
            SpawnMudRoad();
            ExtraSpawnRoad += SpawnMudRoad;
            ExtraSpawnRoad += RemoveMud;
            StartCoroutine(生成恶魔兽());
    }
    /// <summary>
    /// Every 3, 4 or 5 seconds, if the count is zero or below, this spawns an effect that is pooled
    /// again after 1 s, plus a 恶魔兽. level is passed and then incremented, and the new value goes to
    /// AddScore.
    /// </summary>
    IEnumerator 生成恶魔兽() {
        while (true) {
            
                yield return new WaitForSeconds(Random.Range(3, 6));
                if (恶魔兽数量 <= 0) {
                GameCenter.instance.PutObject(GameCenter.instance.GetObject(SpawnFx, 恶魔兽SpawnPos.position, Quaternion.identity), 1);
                var obj=GameCenter.instance.GetObject(恶魔兽_.M_Gameobjct, 恶魔兽SpawnPos.position, Quaternion.identity).GetComponent<恶魔兽>();
                    obj.EmsInit(level++);
                GameCenter.instance.AddScore(level);
                恶魔兽数量++;
                }
             
      
        }
    }
    private  void SpawnMudRoad() {
        // Chains onto the last mud piece, so MudRoadMove must already hold at least one entry.
        MudRoadMove.Add(GameCenter.instance.GetObject(MudRoad[1], MudRoadMove[MudRoadMove.Count-1].position+Vector3.right*14.3f, Quaternion.identity).transform);
    }
    void RemoveMud() {
        // Recycles at most one piece per call; the list must not be empty.
        if (MudRoadMove[0].position.x < -40) {
            GameCenter.instance.PutObject(MudRoadMove[0].gameObject);
            MudRoadMove.RemoveAt(0);
        }
    }
    void RemoeveNextObstacle()
    {
        if (ObstacleList.Count > 0)
        {
            if (ObstacleList[0].position.x < -20)
            {
                GameCenter.instance.PutObject(ObstacleList[0].gameObject);
                ObstacleList.RemoveAt(0);
            }
        }
    }
    void RoadMove()
    {
        if (GameCenter.instance && GameCenter.instance.Player.Alive())
        {
            foreach (var item in AllBackGround)
            {
                float aimSpeed = All_Map[item.Key].MoveSpeed_Player;
                foreach (var item2 in item.Value)
                {
                    item2.Translate(Vector3.left * (MapSpeed * MapSpeed) * aimSpeed * Time.deltaTime);
                }
                // Mud pieces move with the background whose key contains "路", so they share that
                // road's speed.
                if (item.Key.Contains("路")) {
                    foreach (var MudItem in MudRoadMove)
                    {
                        MudItem.Translate(Vector3.left * (MapSpeed * MapSpeed) * aimSpeed * Time.deltaTime);
                    }
                }
            }
        }
    }
    void RemoveSpawned()
    {
        if(GameCenter.instance )
        foreach (var item in AllBackGround)
        {
            foreach (var item2 in item.Value)
            {
                // Pieces more than 50 units behind the player are pooled. They are removed after
                // the loop because a List cannot change while it is enumerated. willdelete is
                // shared and cleared for each key.
                if (item2.position.x - GameCenter.instance.Player.M_Transform.position.x < -50)
                {
                    GameCenter.instance.PutObject(item2.gameObject);
                    willdelete.Add(item2);

                }
            }
            foreach (var item2 in willdelete)
            {
                item.Value.Remove(item2);
            }
            willdelete.Clear();

        }
    }

}
