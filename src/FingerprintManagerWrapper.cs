/*
 * Implements IFingerPrintManager while holding a raw pointer to a native CFingerprintManager,
 * which is why the class is unsafe.
 */
using ManagedConfig;
using Microsoft.Win32;
using TormeraComponents;
using TormeraComponents.OnlineMusicBrowse;
using TormeraComponents.XMLServices.FileSystem;
using TormeraComponents.MetadataServices;
using TormeraComponents.MusicStore;
using TormeraComponents.ManagedUtils;
using TormeraComponents.MetadataAttachment;

unsafe class FingerprintManagerWrapper : IFingerPrintManager
{
    private CFingerprintManager* m_pFingerprintManager;
}
