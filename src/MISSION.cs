/*
 * Mission kinds, the type column of the Mission table: daily, weekly and achievement.
 */
public class MISSION
{
    public const int DAILY = 0;
    public const int WEEKLY = 1;
    public const int ACHIEVE = 2;
}
