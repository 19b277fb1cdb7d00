internal partial class Module1
{
    internal unsafe static CAcInfoBalloonManager* balloonManagerInstance;

    internal unsafe static void ShowInfoBalloon(CAcImpInfoBalloonManager* pThis, AcString* messageId, AcString* appName, AcString* title, AcString* mainMessage, AcString* detailMessage, AcString* imageUri, HINSTANCE__* hResInst)
    {
        // The managed balloon takes its image by URI only, so the resource module adds nothing.
        ShowInfoBalloon(pThis, messageId, appName, title, mainMessage, detailMessage, imageUri);
    }
}
