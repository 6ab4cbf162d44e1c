using MELVENIX.Sesam.Insight.Integrator.Authentication;
using Microsoft.Azure.Storage.Blob;
using Microsoft.Azure.Storage.DataMovement;
using SesamInsight.Explore.WebApi.Client.Api;
using SesamInsight.Explore.WebApi.Client.Client;
using SesamInsight.Explore.WebApi.Client.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELVENIX.Sesam.Insight.Integrator.Upload
{
    /// <summary>
    /// Callers must call AuthenticateWith, then CreatePrivateContainerAsync, before uploading,
    /// because each step depends on state stored by the previous one.
    /// </summary>
    public class DataUploader : IClientAuthentication
    {
        private PrivateFileTokenEntity? privateToken;
        private Configuration? configuration;

        public void AuthenticateWith(Configuration connectionConfig)
        {
            configuration = connectionConfig;
        }

        /// <summary>
        /// Create a new Azure Blob private container for upload.
        /// </summary>
        /// <param name="workspaceName">The name of the workspace for uploaded files. NOTE: Workspace names MUST be unique within SI.</param>
        /// <returns>A <see cref="Task{TResult}"/> representing the writeable Uri of the private container for upload.</returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<PrivateFileTokenEntity> CreatePrivateContainerAsync(string workspaceName)
        {
            // A configuration with a blank access token is rejected here, so no container request
            // is made without credentials.
            if (configuration is null || string.IsNullOrWhiteSpace(configuration.AccessToken))
            {
                throw new ArgumentException("SI web Configuration is invalid. Please provide an authenticated configuration to the client first.");
            }
            var containerApi = new ContainersApi(configuration);
            var privateFileToken = await containerApi.CreatePrivateContainerAsync(workspaceName, 0);

            // The token is kept on the instance; a second call replaces it, so later uploads go to
            // the most recently created container.
            privateToken = privateFileToken;

            return privateToken;
        }

        /// <summary>
        /// Uploads files to a private container so they can be consumed by SI.
        /// </summary>
        /// <param name="filesToUpload">Files to be uploaded to the container</param>
        /// <returns>A <see cref="Task"/></returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task UploadFilesToPrivateContainer(IEnumerable<FileToUpload> filesToUpload)
        {
            // An empty container id counts as missing, so an upload fails fast instead of calling
            // the service with an unusable id.
            if (privateToken is null || privateToken.PrivateContainerId == Guid.Empty)
            {
                throw new ArgumentException("Private Token is missing or private container ID is not defined. Create the container first.");
            }

            await UploadFiles(filesToUpload);
        }


        /// <summary>
        /// Uploads files to a private container, refreshes their file groups and then generates the model.
        /// </summary>
        /// <param name="filesToUpload">Files to be uploaded to the container.</param>
        /// <returns>A <see cref="Task"/></returns>
        private async Task UploadFiles(IEnumerable<FileToUpload> filesToUpload)
        {
            var containersApi = new ContainersFilesApi(configuration);
            var modelApi = new ModelsApi(configuration);

            foreach (var file in filesToUpload)
            {
                // Each file is sent to a blob named by its cloud file name inside the container
                // addressed by the access URL from the private token.
                var blob = new CloudBlobContainer(new Uri(privateToken.AccessUrl)).GetBlockBlobReference(file.CloudFileName);
                var options = new UploadOptions();
                // ForceOverwrite replaces any existing blob at the destination without prompting.
                var context = new SingleTransferContext { ShouldOverwriteCallbackAsync = TransferContext.ForceOverwrite };
                await TransferManager.UploadAsync(file.LocalFilePath, blob, options, context);
                // The file group is refreshed after each transfer completes, one file at a time,
                // and only the cloud file name is passed.
                await containersApi.RefreshFileGroupAsync(privateToken.PrivateContainerId, file.UploadType, new List<string>() { file.CloudFileName});
            }
            // Model generation runs once, after all files are uploaded and refreshed, even when
            // the sequence holds no files.
            await modelApi.GenerateModelAsync(privateToken.PrivateContainerId);
        }
    }
}
