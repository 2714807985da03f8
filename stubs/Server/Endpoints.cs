/*
 * Stands in for the game server's logic: what each "<Name>.php" stores and answers, and the
 * socket messages (login, loginex, ping, pvpresult). Every answer is computed from the stored
 * players: Login gives back what the saves stored, rankings sort the players, PvP moves points
 * and the resources 2 and 3 between attacker and defender.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace ServerStandIn
{
    public partial class GameServer
    {
        const int MaxAutoEnergy = 30;
        const int AttackLimit = 30;
        const int RankingPage = 30;
        const int MailDays = 30;
        const int AttendDays = 8;
        const int AttendWindowDays = 10;
        const long MaxOfflineSeconds = 12 * 3600;
        const int OfflineSecondsPerGoldStep = 60;
        const int OfflineSecondsPerStage = 600;
        const double PvpShare = 0.1;
        const int ShieldHours = 1;
        const int AttackLogSize = 30;
        static readonly DateTime SeasonEpoch = new DateTime(2024, 1, 1);

        static readonly HashSet<string> _Paths = new HashSet<string>
        {
            "UpdateTuto", "UpdatePlayer", "Flag", "UpdateSystem", "UseResource", "AddResource", "UpdateStage",
            "UpdateDungeon", "InsertMail", "UpdateDiatime", "RankingUpdate", "UpdateChar", "UpdateCommander",
            "UpdateMissionDaily", "UpdateMissionWeekly", "UpdateMissionAchieve", "UpdateWeapon", "UpdateEquip",
            "UpdateADCount", "Listdlg", "PVPAsk", "SelectMail", "DeleteMail", "Ranking", "MyAttack",
            "RankingDungeon", "Rankingstage", "RankingSumstage", "Coupon", "Rebirth", "Rebirthlog", "Out",
            "UpdateNotice", "Shoplog", "Receipt"
        };

        /// <summary>Runs one HTTP endpoint (a name of _Paths or Login); data stays null for an unknown player.</summary>
        void Handle(string name, Dictionary<string, string> r, out JsonObject data)
        {
            data = null;
            RollSeason();
            if (name == "Login")
            {
                data = LoginData(LoginPlayer(r));
                return;
            }
            if (!_State.Players.TryGetValue(Int(r, "IDX"), out PlayerData p))
            {
                return;
            }
            p.LastSeen = UnixNow();
            switch (name)
            {
                case "UpdateTuto": p.Tuto = Int(r, "Tuto"); break;
                case "Flag": p.Flag = Int(r, "Flag"); break;
                case "UpdatePlayer":
                case "UpdateSystem":
                case "UpdateADCount":
                case "Rebirth": SetPlayer(p, r); break;
                case "UpdateDiatime": SetPlayer(p, r); AddMail(p, r); break;
                case "UseResource": data = new JsonObject { ["Result"] = UseResource(p, r) }; break;
                case "AddResource":
                    if (Int(r, "Type") >= 0 && Int(r, "Type") <= 12)
                    {
                        SetRes(p, Int(r, "Type"), Res(p, Int(r, "Type")) + Num(r, "Count"));
                    }
                    data = new JsonObject();
                    break;
                case "UpdateStage": UpdateStage(p, r); break;
                case "UpdateDungeon": Upsert(p, "Dungeon", "D_Group", r); break;
                case "UpdateChar": Upsert(p, "Char", "C_IDX", r); break;
                case "UpdateCommander": Upsert(p, "Commander", "C_IDX", r); break;
                case "UpdateWeapon": Upsert(p, "Weapon", "W_IDX", r); break;
                case "UpdateEquip": Upsert(p, "Equip", "E_IDX", r); break;
                case "UpdateMissionDaily": Upsert(p, "MissionDaily", "MD_IDX", r); break;
                case "UpdateMissionWeekly": Upsert(p, "MissionWeekly", "MW_IDX", r); break;
                case "UpdateMissionAchieve": Upsert(p, "MissionAchieve", "MA_IDX", r); break;
                case "UpdateNotice": UpdateNotice(p, r); break;
                case "InsertMail": AddMail(p, r); break;
                case "SelectMail": data = new JsonObject { ["Mail"] = Arr(LiveMail(p)) }; break;
                case "DeleteMail": p.Mail.RemoveAll(m => Str(m, "M_IDX") == Str(r, "M_IDX")); break;
                case "RankingUpdate": p.Season = Int(r, "C_SEASON"); break;
                case "Ranking": data = Ranking(p, Int(r, "Number"), q => q.Point, p.OldRank); break;
                case "RankingDungeon": data = Ranking(p, Int(r, "Number"), DungeonScore, p.OldRank); break;
                case "Rankingstage": data = Ranking(p, Int(r, "Number"), q => (long)Num(q.Player, "P_Stage"), p.OldStageRank); break;
                case "RankingSumstage": data = Ranking(p, Int(r, "Number"), q => (long)Num(q.Player, "P_TotalStage"), p.OldSumRank); break;
                case "MyAttack": data = MyAttack(p); break;
                case "PVPAsk": data = Army(Int(r, "T_IDX")); break;
                case "Coupon": data = Coupon(p, Str(r, "C_VALUE")); break;
                case "Out":
                    _State.Players.Remove(p.IDX);
                    _State.Accounts.Remove(p.Account);
                    data = new JsonObject();
                    break;
                case "Shoplog":
                case "Rebirthlog":
                    File.AppendAllText(Path.Combine(DataDir, "log.txt"), LocalTime(DateTime.Now) + " " + name + " " + string.Join(" ", r.Select(kv => kv.Key + "=" + kv.Value)) + "\n");
                    break;
                // Billing stays unpaid: no receipt is ever valid here.
                case "Receipt": data = new JsonObject { ["Receipt"] = "Failed" }; break;
                // Raw SQL from the client is never run.
                case "Listdlg": data = new JsonObject(); break;
            }
        }

        // ---- Login ----

        static string Account(Dictionary<string, string> r)
        {
            string id = Str(r, "ID");
            return Str(r, "Type") + ":" + (id.Length == 0 || id == "None" ? Str(r, "UUID") : id);
        }

        /// <summary>The player of a login request's account, null for a new one.</summary>
        PlayerData Known(Dictionary<string, string> r)
        {
            return _State.Accounts.TryGetValue(Account(r), out int idx) ? _State.Players.GetValueOrDefault(idx) : null;
        }

        PlayerData LoginPlayer(Dictionary<string, string> r)
        {
            string account = Account(r);
            if (!_State.Accounts.TryGetValue(account, out int idx) || !_State.Players.TryGetValue(idx, out PlayerData p))
            {
                p = new PlayerData { IDX = _State.NextIDX++, Account = account, Season = CurrentSeason() };
                p.Player["P_Name"] = "";
                foreach (string k in new[] { "P_Stage", "P_TotalStage", "P_Rebirth", "OneFlag", "ChoboSet", "p_AutoSkilltime", "p_AutoLeveltime", "p_10Stage", "p_GOLD10time", "p_NameChange", "p_Diatime", "p_DiaCount", "p_DiaRewordDate", "P_Commander", "P_Char0" })
                {
                    p.Player[k] = "0";
                }
                for (int i = 1; i <= 6; i++)
                {
                    p.Player["Daycount" + i] = "0";
                }
                for (int i = 0; i <= 12; i++)
                {
                    p.Player["P_Resource" + i] = "0";
                }
                for (int i = 1; i <= 3; i++)
                {
                    p.Player["P_Char" + i] = "-1";
                }
                _State.Players[p.IDX] = p;
                _State.Accounts[account] = p.IDX;
            }
            p.UUID = Str(r, "UUID");
            return p;
        }

        JsonObject LoginData(PlayerData p)
        {
            long now = UnixNow();
            long off = p.LastSeen > 0 ? Math.Clamp(now - p.LastSeen, 0, MaxOfflineSeconds) : 0;
            p.LastSeen = now;
            int lastdays = Attend(p);

            JsonObject d = new JsonObject
            {
                ["IDX"] = p.IDX.ToString(),
                ["Tuto"] = p.Tuto.ToString(),
                ["Flag"] = p.Flag.ToString(),
                ["MAIL"] = LiveMail(p).Count.ToString(),
                ["Player"] = new JsonArray(Obj(p.Player))
            };
            foreach (string table in new[] { "Char", "Weapon", "Equip", "Commander", "MissionDaily", "MissionWeekly", "MissionAchieve", "Dungeon" })
            {
                d[table] = Arr(Rows(p, table).Values);
            }
            d["Notice"] = Arr(p.Notice);
            int season = CurrentSeason();
            d["System"] = new JsonArray(new JsonObject
            {
                ["rankingday"] = LocalTime(SeasonEpoch.AddDays(season * 7)),
                ["season"] = season.ToString(),
                ["max_auto_energy"] = MaxAutoEnergy.ToString(),
                ["attacklimit"] = AttackLimit.ToString()
            });
            d["Pvp"] = new JsonArray(new JsonObject { ["C_SEASON"] = p.Season.ToString() });
            d["UPDATE"] = Updates();
            d["Attend"] = new JsonObject { ["Count"] = p.AttendCount.ToString(), ["Beginday"] = p.AttendBegin, ["lastdays"] = lastdays.ToString() };
            d["offstage"] = (off / OfflineSecondsPerStage).ToString();
            d["Offtime"] = off.ToString();
            d["Offtimeper"] = OfflineSecondsPerGoldStep.ToString();
            d["NationRank"] = NationRank(p).ToString();
            d["RANK"] = p.OldRank.ToString();
            d["SUMRANK"] = p.OldStageRank.ToString();
            d["TOTALRANK"] = p.OldSumRank.ToString();
            return d;
        }

        /// <summary>Counts a new attendance day (a window of 8 days within 10); resets the daily counters. Returns the days since the last one.</summary>
        static int Attend(PlayerData p)
        {
            DateTime today = DateTime.Today;
            bool known = DateTime.TryParse(p.AttendLast, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime last);
            if (known && last == today)
            {
                return 0;
            }
            if (!DateTime.TryParse(p.AttendBegin, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime begin)
                || p.AttendCount >= AttendDays || today >= begin.AddDays(AttendWindowDays))
            {
                p.AttendCount = 0;
                p.AttendBegin = LocalTime(today);
            }
            p.AttendCount++;
            p.AttendLast = LocalTime(today);
            for (int i = 1; i <= 6; i++)
            {
                p.Player["Daycount" + i] = "0";
            }
            Rows(p, "MissionDaily").Clear();
            if (!known || WeekStart(last) != WeekStart(today))
            {
                Rows(p, "MissionWeekly").Clear();
            }
            return known ? (int)(today - last).TotalDays : 1;
        }

        static DateTime WeekStart(DateTime day)
        {
            return day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
        }

        /// <summary>A season is a week from SeasonEpoch, by the server's clock (Days ahead of the machine's).</summary>
        int CurrentSeason()
        {
            return (DateTime.Today.AddDays(Days) - SeasonEpoch).Days / 7 + 1;
        }

        /// <summary>Tables in download/versions.txt ("name ver" a line) that are present in the folder.</summary>
        JsonArray Updates()
        {
            JsonArray list = new JsonArray();
            string dir = Path.Combine(DataDir, "download");
            string versions = Path.Combine(dir, "versions.txt");
            if (File.Exists(versions))
            {
                foreach (string line in File.ReadAllLines(versions))
                {
                    string[] part = line.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (part.Length == 2 && !line.StartsWith("#", StringComparison.Ordinal) && Download(part[0]) != null)
                    {
                        list.Add(new JsonObject { ["name"] = part[0], ["ver"] = part[1] });
                    }
                }
            }
            return list;
        }

        // ---- Saves ----

        static Dictionary<string, Dictionary<string, string>> Rows(PlayerData p, string table)
        {
            if (!p.Rows.TryGetValue(table, out var rows))
            {
                rows = new Dictionary<string, Dictionary<string, string>>();
                p.Rows[table] = rows;
            }
            return rows;
        }

        static void Upsert(PlayerData p, string table, string key, Dictionary<string, string> r)
        {
            var rows = Rows(p, table);
            if (!rows.TryGetValue(Str(r, key), out var row))
            {
                row = new Dictionary<string, string>();
                rows[Str(r, key)] = row;
            }
            foreach (var kv in r)
            {
                if (kv.Key != "UUID" && kv.Key != "IDX")
                {
                    row[kv.Key] = kv.Value;
                }
            }
        }

        /// <summary>Stores the fields of the Player row present in the request (UpdatePlayer.php has seven key sets).</summary>
        static void SetPlayer(PlayerData p, Dictionary<string, string> r)
        {
            foreach (var kv in r)
            {
                if (p.Player.ContainsKey(kv.Key))
                {
                    p.Player[kv.Key] = kv.Value;
                }
            }
        }

        static double Res(PlayerData p, int i)
        {
            return Num(p.Player, "P_Resource" + i);
        }

        static void SetRes(PlayerData p, int i, double v)
        {
            p.Player["P_Resource" + i] = Text(Math.Max(0, v));
        }

        /// <summary>Count is the negative amount the client already took off; only a malformed request fails.</summary>
        static string UseResource(PlayerData p, Dictionary<string, string> r)
        {
            int type = Int(r, "Type");
            if (type < 1 || type > 12 || !r.ContainsKey("Count"))
            {
                return "Fail";
            }
            SetRes(p, type, Res(p, type) + Num(r, "Count"));
            return "OK";
        }

        static void UpdateStage(PlayerData p, Dictionary<string, string> r)
        {
            if (r.ContainsKey("STAGE"))
            {
                p.Player["P_Stage"] = Str(r, "STAGE");
            }
            if (r.ContainsKey("GOLD"))
            {
                SetRes(p, 0, Num(r, "GOLD"));
            }
            if (r.ContainsKey("P_TotalStage"))
            {
                p.Player["P_TotalStage"] = Str(r, "P_TotalStage");
            }
            foreach (var kv in r.Where(kv => kv.Key.StartsWith("C_IDX", StringComparison.Ordinal)).ToList())
            {
                var rows = Rows(p, "Char");
                if (!rows.TryGetValue(kv.Value, out var row))
                {
                    row = new Dictionary<string, string> { ["C_IDX"] = kv.Value, ["C_Weapon"] = "0", ["C_Grade"] = "1", ["C_Selected"] = "0" };
                    for (int i = 0; i < 40; i++)
                    {
                        row["C_Skill" + i] = "0";
                    }
                    rows[kv.Value] = row;
                }
                row["C_Lv"] = Str(r, "C_Lv" + kv.Key.Substring(5));
            }
            // Batched mission groups, stored as sent: MD -> daily, MD2 -> weekly, MD3 -> achievement.
            if (r.ContainsKey("MD"))
            {
                Upsert(p, "MissionDaily", "MD_IDX", new Dictionary<string, string> { ["MD_IDX"] = Str(r, "MD_IDX"), ["MD"] = Str(r, "MD"), ["MD_Lv"] = Str(r, "MD_Lv"), ["MD_Value"] = Str(r, "MD_Value") });
            }
            if (r.ContainsKey("MD2"))
            {
                Upsert(p, "MissionWeekly", "MW_IDX", new Dictionary<string, string> { ["MW_IDX"] = Str(r, "MD_IDX2"), ["MW"] = Str(r, "MD2"), ["MW_Lv"] = Str(r, "MD_Lv2"), ["MW_Value"] = Str(r, "MD_Value2") });
            }
            if (r.ContainsKey("MD3"))
            {
                Upsert(p, "MissionAchieve", "MA_IDX", new Dictionary<string, string> { ["MA_IDX"] = Str(r, "MD_IDX3"), ["MA_Lv"] = Str(r, "MD_Lv3"), ["MA_Value"] = Str(r, "MD_Value3") });
            }
        }

        /// <summary>DELETE 0 adds a badge, 1 removes it; Login gives them back as N_TYPE / N_Group / N_NUM.</summary>
        static void UpdateNotice(PlayerData p, Dictionary<string, string> r)
        {
            Dictionary<string, string> n = new Dictionary<string, string> { ["N_TYPE"] = Str(r, "N_Type"), ["N_Group"] = Str(r, "N_Group"), ["N_NUM"] = Str(r, "N_Num") };
            p.Notice.RemoveAll(o => o["N_TYPE"] == n["N_TYPE"] && o["N_Group"] == n["N_Group"] && o["N_NUM"] == n["N_NUM"]);
            if (Int(r, "DELETE") == 0)
            {
                p.Notice.Add(n);
            }
        }

        void AddMail(PlayerData p, Dictionary<string, string> r)
        {
            p.Mail.Add(new Dictionary<string, string>
            {
                ["M_IDX"] = (_State.NextMail++).ToString(),
                ["M_Title"] = Str(r, "M_Title"),
                ["M_Info"] = Str(r, "M_Info"),
                ["M_ItemIDX"] = Str(r, "M_ItemIDX"),
                ["M_ItemValue"] = Str(r, "M_ItemValue"),
                ["M_Time"] = (UnixNow() + MailDays * 86400L).ToString()
            });
        }

        static List<Dictionary<string, string>> LiveMail(PlayerData p)
        {
            long now = UnixNow();
            p.Mail.RemoveAll(m => Num(m, "M_Time") <= now);
            return p.Mail;
        }

        /// <summary>
        /// At the first request of a new season, every player keeps the ranks of the last one (Login
        /// sends them; the client claims the reward with RankingUpdate.php) and the PvP record starts again.
        /// </summary>
        void RollSeason()
        {
            int season = CurrentSeason();
            if (_State.Season > 0 && _State.Season < season)
            {
                List<PlayerData> all = _State.Players.Values.ToList();
                foreach (PlayerData p in all)
                {
                    p.OldRank = RankOf(p, q => q.Point);
                    p.OldStageRank = RankOf(p, q => (long)Num(q.Player, "P_Stage"));
                    p.OldSumRank = RankOf(p, q => (long)Num(q.Player, "P_TotalStage"));
                }
                foreach (PlayerData p in all)
                {
                    p.Point = 0;
                    p.Win = 0;
                    p.Loss = 0;
                }
            }
            _State.Season = Math.Max(_State.Season, season);
        }

        JsonObject Coupon(PlayerData p, string code)
        {
            code = code.Trim().ToUpperInvariant();
            string file = Path.Combine(DataDir, "coupons.txt");
            int package = 0;
            if (File.Exists(file) && !p.Coupons.Contains(code))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] part = line.Split(',');
                    if (part.Length == 2 && !line.StartsWith("#", StringComparison.Ordinal) && part[0].Trim().ToUpperInvariant() == code)
                    {
                        int.TryParse(part[1].Trim(), out package);
                    }
                }
            }
            if (package > 0)
            {
                p.Coupons.Add(code);
            }
            return new JsonObject { ["RESULT"] = package > 0 ? "1" : "0", ["C_IDX"] = package.ToString() };
        }

        // ---- Rankings and PvP ----

        static long DungeonScore(PlayerData q)
        {
            return (long)Rows(q, "Dungeon").Values.Sum(row => Num(row, "D_Level"));
        }

        /// <summary>Players past the tutorial, best first.</summary>
        List<PlayerData> Ranked(Func<PlayerData, long> score)
        {
            return _State.Players.Values.Where(q => q.Tuto > 1).OrderByDescending(score).ThenBy(q => q.IDX).ToList();
        }

        int RankOf(PlayerData p, Func<PlayerData, long> score)
        {
            return Ranked(score).IndexOf(p) + 1;
        }

        JsonObject Ranking(PlayerData p, int number, Func<PlayerData, long> score, int oldRank)
        {
            List<PlayerData> list = Ranked(score);
            int me = list.IndexOf(p);
            JsonArray rows = new JsonArray();
            for (int i = Math.Max(0, number); i < list.Count && i < Math.Max(0, number) + RankingPage; i++)
            {
                JsonObject row = Face(list[i]);
                row["id"] = i.ToString();
                row["RANK"] = (i + 1).ToString();
                row["POINT"] = score(list[i]).ToString();
                rows.Add(row);
            }
            return new JsonObject
            {
                ["Ranking"] = rows,
                ["id"] = Math.Max(0, me).ToString(),
                ["MYPVP"] = new JsonObject
                {
                    // Tier 0 is the best fifth of the list, 4 the last.
                    ["C_Tier"] = (me < 0 ? 4 : me * 5 / list.Count).ToString(),
                    ["C_Resource2"] = Text(Math.Floor(Res(p, 2))),
                    ["C_Resource3"] = Text(Math.Floor(Res(p, 3))),
                    ["RANK"] = (me + 1).ToString(),
                    ["POINT"] = score(p).ToString(),
                    ["C_Detecttime"] = p.Detecttime,
                    ["C_WIN"] = p.Win.ToString(),
                    ["C_LOSS"] = p.Loss.ToString()
                },
                ["OldRank"] = new JsonObject { ["C_RANK"] = oldRank.ToString() }
            };
        }

        /// <summary>What a ranking or attack row shows of a player: name, party, weapons, shield, flag.</summary>
        static JsonObject Face(PlayerData q)
        {
            JsonObject row = new JsonObject
            {
                ["IDX"] = q.IDX.ToString(),
                ["P_Name"] = Str(q.Player, "P_Name"),
                ["P_Resource2"] = Text(Math.Floor(Res(q, 2))),
                ["P_Resource3"] = Text(Math.Floor(Res(q, 3))),
                ["Detecttime"] = q.Detecttime,
                ["Flag"] = q.Flag.ToString(),
                ["P_Commander"] = Str(q.Player, "P_Commander")
            };
            Rows(q, "Commander").TryGetValue(Str(q.Player, "P_Commander"), out var commander);
            row["C_Grade"] = commander == null ? "0" : Str(commander, "C_Grade");
            for (int k = 0; k < 4; k++)
            {
                string slot = Str(q.Player, "P_Char" + k);
                row["P_Char" + k] = slot;
                Rows(q, "Char").TryGetValue(slot, out var ch);
                row["w" + (k + 1)] = ch == null ? "-1" : Str(ch, "C_Weapon");
            }
            return row;
        }

        JsonObject MyAttack(PlayerData p)
        {
            JsonArray rows = new JsonArray();
            foreach (var a in p.Attacks)
            {
                if (_State.Players.TryGetValue(Int(a, "IDX"), out PlayerData q))
                {
                    JsonObject row = Face(q);
                    row["RANK"] = RankOf(q, o => o.Point).ToString();
                    row["POINT"] = q.Point.ToString();
                    row["res2"] = Str(a, "res2");
                    row["res3"] = Str(a, "res3");
                    row["Result"] = Str(a, "Result");
                    rows.Add(row);
                }
            }
            return new JsonObject { ["MYAttack"] = rows };
        }

        /// <summary>The opponent's army for PVPAsk.php.</summary>
        JsonObject Army(int idx)
        {
            if (!_State.Players.TryGetValue(idx, out PlayerData q))
            {
                return null;
            }
            return new JsonObject
            {
                ["Player"] = new JsonArray(Obj(q.Player)),
                ["Char"] = Arr(Rows(q, "Char").Values),
                ["Weapon"] = Arr(Rows(q, "Weapon").Values),
                ["Equip"] = Arr(Rows(q, "Equip").Values)
            };
        }

        /// <summary>1-based place of the player's flag among flags ordered by their players' summed total stage.</summary>
        int NationRank(PlayerData p)
        {
            if (p.Flag <= 0)
            {
                return 0;
            }
            List<int> flags = _State.Players.Values.Where(q => q.Flag > 0).GroupBy(q => q.Flag)
                .OrderByDescending(g => g.Sum(q => Num(q.Player, "P_TotalStage"))).ThenBy(g => g.Key).Select(g => g.Key).ToList();
            return flags.IndexOf(p.Flag) + 1;
        }

        // ---- Socket messages ----

        void OnMessage(Connection c, Dictionary<string, string> msg)
        {
            RollSeason();
            switch (Str(msg, "File"))
            {
                case "./file/login":
                    bool ok = _State.Players.TryGetValue(Int(msg, "IDX"), out PlayerData p);
                    if (ok)
                    {
                        c.IDX = p.IDX;
                        _Online[p.IDX] = c;
                    }
                    Send(c, new JsonObject { ["Func"] = "LoginResult", ["Result"] = ok ? "ok" : "fail" });
                    break;
                case "./file/loginex":
                    PlayerData player = LoginPlayer(msg);
                    c.IDX = player.IDX;
                    _Online[player.IDX] = c;
                    JsonObject d = LoginData(player);
                    d["Func"] = "LoginResult";
                    Send(c, d);
                    break;
                case "./file/ping":
                    Send(c, new JsonObject { ["Func"] = "pingReceve" });
                    break;
                case "./file/pvpresult":
                    PvpResult(c, msg);
                    break;
            }
        }

        /// <summary>
        /// Settles a fight sent by the attacker. Result 0 (win): the attacker gains C_POINT, the defender
        /// loses as many and gets a shield; 1 (lose): the attacker gets C_POINT, the defender gains its
        /// size; 2 (draw): only the attacker's points move. The winner takes a share of the loser's
        /// resources 2 and 3.
        /// </summary>
        void PvpResult(Connection c, Dictionary<string, string> msg)
        {
            if (!_State.Players.TryGetValue(Int(msg, "IDX"), out PlayerData a))
            {
                return;
            }
            if (_State.Players.TryGetValue(Int(msg, "t_IDX"), out PlayerData d) && d != a)
            {
                int points = Int(msg, "C_POINT");
                int result = Int(msg, "Result");
                a.Point = Math.Max(0, a.Point + points);
                PlayerData winner = null;
                PlayerData loser = null;
                if (result == 0)
                {
                    winner = a;
                    loser = d;
                    d.Point = Math.Max(0, d.Point - Math.Abs(points));
                    d.Detecttime = LocalTime(DateTime.Now.AddHours(ShieldHours));
                }
                else if (result == 1)
                {
                    winner = d;
                    loser = a;
                    d.Point += Math.Abs(points);
                }
                double take2 = 0;
                double take3 = 0;
                if (winner != null)
                {
                    winner.Win++;
                    loser.Loss++;
                    take2 = Math.Floor(Res(loser, 2) * PvpShare);
                    take3 = Math.Floor(Res(loser, 3) * PvpShare);
                    SetRes(loser, 2, Res(loser, 2) - take2);
                    SetRes(loser, 3, Res(loser, 3) - take3);
                    SetRes(winner, 2, Res(winner, 2) + take2);
                    SetRes(winner, 3, Res(winner, 3) + take3);
                }
                // In the defender's list, Result 1 shows a gain and anything else a loss.
                d.Attacks.Insert(0, new Dictionary<string, string>
                {
                    ["IDX"] = a.IDX.ToString(), ["res2"] = Text(take2), ["res3"] = Text(take3),
                    ["Result"] = loser == d ? "0" : "1", ["challenge"] = Str(msg, "challenge"), ["Time"] = LocalTime(DateTime.Now)
                });
                if (d.Attacks.Count > AttackLogSize)
                {
                    d.Attacks.RemoveRange(AttackLogSize, d.Attacks.Count - AttackLogSize);
                }
                if (_Online.TryGetValue(d.IDX, out Connection dc))
                {
                    // In the alarm, Result 0 shows a win for the defender.
                    Send(dc, new JsonObject
                    {
                        ["Func"] = "pvpalram", ["Res2"] = Res(d, 2), ["Res3"] = Res(d, 3), ["Result"] = loser == d ? 1 : 0,
                        ["tIDX"] = a.IDX, ["Name"] = Str(a.Player, "P_Name"), ["ResSub2"] = take2, ["ResSub3"] = take3
                    });
                }
            }
            Send(c, new JsonObject { ["Func"] = "pvpresult", ["Res2"] = Res(a, 2), ["Res3"] = Res(a, 3) });
        }

        // ---- JSON ----

        static JsonObject Obj(Dictionary<string, string> d)
        {
            JsonObject o = new JsonObject();
            foreach (var kv in d)
            {
                o[kv.Key] = kv.Value;
            }
            return o;
        }

        static JsonArray Arr(IEnumerable<Dictionary<string, string>> rows)
        {
            JsonArray a = new JsonArray();
            foreach (var row in rows)
            {
                a.Add(Obj(row));
            }
            return a;
        }
    }
}
