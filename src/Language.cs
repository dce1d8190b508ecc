/// <summary>
/// Supported languages numbered from zero; max equals their count, six.
/// </summary>
public enum Language
{
	english = 0,
	korean,
	japanese,
	russian,
	spanish,
	french,
	
	max
};
