/*
 * Observable list of RepoElement items, so bound list views update.
 */
using System.Collections.ObjectModel;

namespace TorriRa.UI.Controls
{
	public class RepoElements : ObservableCollection<RepoElement>
	{
	}
}
