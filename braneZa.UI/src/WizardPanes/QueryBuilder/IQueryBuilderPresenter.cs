/*
 * Query builder presenter: initialize it with the owning UI engine, then show the dialog for a
 * result or close it with one.
 */
namespace TorriRa.UI.WizardPanes.QueryBuilder
{
    public enum QueryBuilderResult
    {
        Canceled = 0,
        Finished,
        Error
    }

    public interface IQueryBuilderPresenter
    {
        bool IsInitialized { get; }

        bool InitPresenter(UIEngine ownerEngine);
        QueryBuilderResult ShowQueryBuilderDialog();
        void Close(QueryBuilderResult result);
    }
}
