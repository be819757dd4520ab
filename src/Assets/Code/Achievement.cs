/*
 * Wraps a game-center achievement whose progress is stored in the real player's data root under a
 * key built from its name. The constructor loads the saved value before initializing the base.
 * OnValueChanged writes every change back before passing it on. Session-only achievements keep a
 * second stored counter, and setting that counter also becomes the achievement's value.
 */
using Hive.GameCenter;
using Alpha;

public class Achievement : GcAchievement
{
	string _caption;
	string _description;
	int _count;
	string _name;
	bool _oneSession;
	int[] _answerIds;
	
	public Achievement(string name, int count, bool oneSession = false, params int[] answers) : base(Achievements.GetAchievementId(name), 0, count)
    {
		// Caption and description hold key strings rather than text; for example, name "Kills"
		// gives "Ach.Kills.Title".
		_caption = "Ach." + name + ".Title";
		_description = "Ach." + name + ".Description";
		_count = count;
		_name = name;
		_oneSession = oneSession;
		_answerIds = answers;
		
		// Reads the stored progress, defaulting to 0 when nothing is saved, so InitializeValue
		// starts from it.
		int value = Player.RealPlayer.DataRoot.GetInt32("Achievement." + _name, 0);
		InitializeValue(value);
	}

    protected override void OnValueChanged(DataSource source, int value)
    {
		Player.RealPlayer.DataRoot.SetInt32("Achievement." + _name, value, true);
        
        base.OnValueChanged(source, value);
    }
	
	public string Caption
	{
		get
		{
			return _caption;
		}
		
		set
		{
			_caption = value;
		}
	}
	
	public string Desctiption
	{
		get
		{
			return _description;
		}
		
		set
		{
			_description = value;
		}
	}
	
	public int Count
	{
		get
		{
			return _count;
		}
		
		set
		{
			_count = value;
		}
	}
	
	public string Name
	{
		get
		{
			return _name;
		}
		
		set
		{
			_name = value;
		}
	}
	
	public bool OneSession
	{
		get
		{
			return _oneSession;
		}
		
		set
		{
			_oneSession = value;
		}
	}
	
	public int SessionValue
	{
		get
		{
			return Player.RealPlayer.DataRoot.GetInt32("Achievement.OneSession." + _name, 0);
		}
		
		// Stores the session counter and copies it into Value, so a session achievement's value
		// tracks only the current session count.
		set
		{
			Player.RealPlayer.DataRoot.SetInt32("Achievement.OneSession." + _name, value, true);
			
			Value = value;
		}
	}
	
	public int[] AnswerIds
	{
		get
		{
			return _answerIds;
		}
	}
}
