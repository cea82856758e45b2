/*
 * Creates one UpdateData instance and hands it to the checker, downloader and user interface
 * parts, so all three work on the same shared state.
 */
namespace Ralvenor.Std.Libraries.Providers.UpdatorMvvmLight
{
    using Ralvenor.Std.Libraries.Providers.UpdatorMvvmLight.Controller;

    public class RalvenorAppUpdatorMvvmLight
    {
        public UpdateData Data { get; private set; }
        public UpdateChecker Checker { get; private set; }
        public UpdateDownloader Downloader { get; private set; }
        public UpdateUserInterface UI { get; private set; }

        public RalvenorAppUpdatorMvvmLight()
        {
            // Data is created first because every other part receives it in its constructor.
            this.Data = new UpdateData();
            this.Checker = new UpdateChecker(this.Data);
            this.Downloader = new UpdateDownloader(this.Data);
            this.UI = new UpdateUserInterface(this.Data);
        }
    }
}
