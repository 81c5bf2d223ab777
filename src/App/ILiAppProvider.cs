/*
 * Defines what the shared app needs from its host platform. A single provider gives fixed device
 * and build facts, hands out storage, and carries out actions the app can't do itself, such as
 * picking folders, sharing, emailing, installing a package or opening a browser. Many actions have
 * a matching is_… property that reports whether the platform offers them. LiApp.Init takes the
 * provider once and keeps it as Provider.
 */
using PortableStorage;
using System;
using System.IO;

namespace Meltalor.Extractor.App
{
    /// <summary>
    /// What the shared app asks of the platform it runs on: device facts, storage and platform actions.
    /// </summary>
    public interface ILiAppProvider
    {
        string systemUserAgent { get; }
        bool has_extractor { get; }
        string machineName { get; }
        Stream createAesStream(Stream baseStream, string password, byte[] salt);
        Uri defaultDestinationUri { get; }
        bool is_removableStorageUrisSupported { get; }
        Uri[] removableStorageUris { get; }
        bool is_selectDestinationSupported { get; }
        bool is_selectSourceSupported { get; }
        bool is_mobile { get; }
        /// <summary>
        /// LiApp stores SourceUri and DestinationUri here as named text streams, and writing a null
        /// Uri deletes the stream.
        /// </summary>
        Storage localStorage { get; }
        string[] packageExtenstions { get; }
        string systemDeviceType { get; }
        string systemScreenResoulation { get; }
        string getDisplayTextForUri(Uri uri);
        bool is_installPackageSupported { get; }
        void installPackage(StorageEntry packageStorageEntry);
        StorageRoot openStorageByUri(Uri uri, bool createIfNotExists);
        bool is_openStorageUriByShellSupported { get; }
        bool is_beta { get; }
        void openStorageUriByShell(Uri storageUri);
        void selectDestination();
        void selectSource();
        bool is_UsbDriveSupported { get; }
        bool is_shareSupported { get; }
        bool is_sendEmailSupported { get; }
        void sendEmail(string title, string text, StorageEntry attachmentStorageEntry, string[] emails);
        void share(string title, string text, StorageEntry storageEntry);
        bool is_createHostFinder_supported { get; }
        LiHostFinder createHostFinder();
        void launchBrowser(Uri uri);
        void exit();
        Uri latestPackageInfoUri { get; }
        string latestPackageGtagId { get; }
        string jump_filePath { get; }
    }

    /// <summary>Finds hosts of the shared app on the network; the platform makes one.</summary>
    public abstract class LiHostFinder
    {
    }

    public enum LiStringId
    {
        Cancel,
    }
}
