/*
 * Implements IEqualizerBusinessLogic around a privately held EqualizerDataModel reference.
 */
using TormeraComponents;

class EqualizerBusinessLogic : IEqualizerBusinessLogic
{
    private EqualizerDataModel dataModel;
}
