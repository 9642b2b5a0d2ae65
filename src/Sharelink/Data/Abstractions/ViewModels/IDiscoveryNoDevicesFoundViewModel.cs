using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Data.Abstractions.ViewModels
{
  /// <summary>
  /// Supplies the empty-list messages for the All, Favorite and Manual filters.
  /// </summary>
  public interface IDiscoveryNoDevicesFoundViewModel
  {
    string NoDevicesFoundMessageForAll { get;  }
    string NoDevicesFoundMessageForFav { get;  }
    string NoDevicesFoundMessageForMan { get;  }

    /// <summary>
    /// Invalidate recomputes the NoDevicesFound flags after the device lists change.
    /// </summary>
    void Invalidate();
    void HideView();

 

    /// <summary>
    /// Note: it seems like this property backlinks  <see cref="IDiscoveryViewModel"/> exposed a list of grouped 
    /// connected device. <see cref="IDiscoveredDeviceViewModel"/>
    /// </summary>
    bool NoDevicesFoundAll { get;  }

   

    /// <summary>
    /// Note: it seems like this property backlinks  <see cref="IDiscoveryViewModel"/> exposed a list of grouped 
    /// connected device. <see cref="IDiscoveredDeviceViewModel"/>
    /// </summary>
    bool NoDevicesFoundForFav { get;  }

    /// <summary>
    /// Note: it seems like this property backlinks  <see cref="IDiscoveryViewModel"/> exposed a list of grouped 
    /// connected device. <see cref="IDiscoveredDeviceViewModel"/>
    /// </summary>
    bool NoDevicesFoundForMan { get;  }

  }
}
