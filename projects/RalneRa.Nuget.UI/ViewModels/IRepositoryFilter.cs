namespace RalneRa.Nuget.UI;

public interface IRepositoryFilter
{
	string Name { get; }

	bool IsAllowed(string repositoryName);
}
