/*
 * Stands in for the game server's database: accounts by login type and id, and one record per
 * player. Rows are kept as the field/value pairs the client sends and reads back, so a later
 * Login returns what earlier saves stored. The whole state is written to one JSON file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace ServerStandIn
{
    public class PlayerData
    {
        public int IDX;
        // The device of the last login: a request from another device is an overlap.
        public string UUID = "";
        // Set by the operator in state.json: every request of a blocked player is refused.
        public bool Blocked;
        public string Account = "";
        public int Tuto;
        public int Flag;
        // The Player[0] row of Login: P_Name, P_Stage, P_Resource0..12, p_*time ...
        public Dictionary<string, string> Player = new Dictionary<string, string>();
        // Owned rows by table name ("Char", "Weapon", "MissionDaily" ...) and then by row index.
        public Dictionary<string, Dictionary<string, Dictionary<string, string>>> Rows = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
        public List<Dictionary<string, string>> Notice = new List<Dictionary<string, string>>();
        public List<Dictionary<string, string>> Mail = new List<Dictionary<string, string>>();
        // Attacks made against this player, newest first.
        public List<Dictionary<string, string>> Attacks = new List<Dictionary<string, string>>();
        public List<string> Coupons = new List<string>();
        public int Point;
        public int Win;
        public int Loss;
        public string Detecttime = "";
        public int Season;
        public int OldRank;
        public int OldStageRank;
        public int OldSumRank;
        public long LastSeen;
        public int AttendCount;
        public string AttendBegin = "";
        public string AttendLast = "";
    }

    public class ServerState
    {
        public int NextIDX = 1;
        public int NextMail = 1;
        // The season of the last request (0: none yet); a later one rolls every player over.
        public int Season;
        public Dictionary<string, int> Accounts = new Dictionary<string, int>();
        public Dictionary<int, PlayerData> Players = new Dictionary<int, PlayerData>();

        static readonly JsonSerializerOptions _Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static ServerState Load(string path)
        {
            if (!File.Exists(path))
            {
                return new ServerState();
            }
            return JsonSerializer.Deserialize<ServerState>(File.ReadAllText(path), _Options) ?? new ServerState();
        }

        public void Save(string path)
        {
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(this, _Options));
            File.Move(temp, path, true);
        }
    }
}
