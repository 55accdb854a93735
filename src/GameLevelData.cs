/*
 * Holds one level's settings as received in a game-info packet. ParseTempData copies the scalar
 * fields and turns the comma-separated drop string into per-color weights, running totals and the
 * list of colors that can drop. GetCollectData splits the clear condition into CollectData
 * entries. hasIngameItemPermission tests one bit of the items mask.
 */
using System.Collections.Generic;

public class GameLevelData
{
    public int gid;
    public int move;
    public int difficulty;
    public int items;
    public int boosters;
    public int powerup;
    public int[] drop_data = new int[] { 10, 10, 10, 10, 10, 10 };
    public int[] drop_cumulative = new int[] { 10, 20, 30, 40, 50, 60 };
    public int droptotal = 60;

    public List<int> drop_colors;

    public int bringdown_max;
    public int bringdown_prob;

    public string board_rawdata = string.Empty;
    public string clear_rawcondition = string.Empty;

    //시스템 설정 데이터
    public string system_rawdata = string.Empty;

    //mission
    public string mission_rawdata = string.Empty;

    public GameLevelData()
    {

    }    

    public void ParseTempData(DorteRia.PacketGameInfo gamedata_)
    {
        gid = gamedata_.gid;
        move = gamedata_.move_cnt;
        difficulty = gamedata_.difficulty;
        items = gamedata_.items;
        boosters = gamedata_.boosters;
        powerup = gamedata_.powerup;        

        board_rawdata = gamedata_.board_data;
        clear_rawcondition = gamedata_.clear_condition;

        system_rawdata = gamedata_.system_data;
        mission_rawdata = gamedata_.mission_data;
        
        //동물투척 분포 만들기.
        string[] dropData = gamedata_.drop_data.Split(',');
        int accumulate = 0;
        droptotal = 0;
        drop_colors = new List<int>();
        // The first six entries are the color weights, numbered 1 to 6. For example,
        // "5,0,10,10,10,10" gives cumulative totals 5,5,15,25,35,45, droptotal 45, and drop_colors
        // 1,3,4,5,6. Fewer than six entries makes the index go out of range.
        for (int i = 0; i < 6; i++)
        {
            drop_data[i] = System.Convert.ToInt32(dropData[i]);
            accumulate += drop_data[i];
            drop_cumulative[i] = accumulate;
            droptotal += drop_data[i];

            if (drop_data[i] > 0)
                drop_colors.Add(i + 1);
        }
        // The bringdown values sit at positions 7 and 8, so a string with more than six entries
        // must have at least eight.
        if (dropData.Length > 6)
        {
            bringdown_max = System.Convert.ToInt32(dropData[6]);
            bringdown_prob = System.Convert.ToInt32(dropData[7]);
        }        
    }

    //clear condition파싱해서 리스트 만들어주기.
    public List<CollectData> GetCollectData()
    {
        List<CollectData> retlist = new List<CollectData>();
        if (clear_rawcondition == null || clear_rawcondition == string.Empty)
            return retlist;

        // Both level flags are reset on every call with a non-empty condition. An empty condition
        // returns earlier and leaves them as they were.
        DorteRia.SingletonForGameObject<GameState>.Instance.isBringDownLevel = false;
        DorteRia.SingletonForGameObject<GameState>.Instance.isJackInTheBoxLevel = false;

        string[] parser = clear_rawcondition.Split('-');
        for (int i = 0, j = parser.Length; i < j; i++)
        {
            CollectData data = new CollectData();
            data.ParseData(parser[i]);
            retlist.Add(data);
        }

        return retlist;        
    }

    //아이템 허가 비트 검사
    public bool hasIngameItemPermission(int order)
    {
        // The order selects a bit. For example, order 2 gives mask 4, and items 5 (binary 101) has
        // that bit set, so the result is true.
        int check = 1;

        check <<= order;

        if ((this.items & check) != 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
