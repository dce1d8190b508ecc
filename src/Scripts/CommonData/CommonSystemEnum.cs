/// <summary>
/// Store identifiers, numbered from zero in declared order.
/// </summary>
public enum StoreType
{
	PlayStore = 0,
	TStore,
	Olleh,
	SamsungApps,	
	LGUPlus,
	AppStore,
};
