namespace Ralvenor.Std.Libraries.Providers.UpdatorMvvmLight.Controller
{
    using System;

    /// <summary> Looks for an update of a product version. </summary>
    public class UpdateChecker
    {
        private UpdateData data;

        /// <summary> Initializes a new instance of the UpdateChecker class. </summary>
        /// <param name="data"> The state of the update run.</param>
        public UpdateChecker(UpdateData data)
        {
            this.data = data;
        }

        /// <summary> Looks for an update of a product version. </summary>
        /// <param name="product"> The product name.</param>
        /// <param name="fileVersion"> The file version of the running product.</param>
        /// <param name="functionality"> The licensed functionality.</param>
        /// <param name="company"> The company name; empty to exclude it.</param>
        /// <returns> True if update present.</returns>
        public bool CheckForUpdates(string product, string fileVersion, string functionality, string company)
        {
            this.data.CurrentVersion = new Version(fileVersion);
            return this.data.Updator.ProcessUpdateInfo(product, fileVersion, functionality, company);
        }
    }
}
