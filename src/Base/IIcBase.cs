using System;

namespace BrideTia.WP7.Toolkit.Base
{
    /// <summary>
    /// Every object kept by the persistence service; UpdateObject finds an item by its Id.
    /// </summary>
    public interface IIcBase
    {
        Guid Id { get; set; }
    }
}
