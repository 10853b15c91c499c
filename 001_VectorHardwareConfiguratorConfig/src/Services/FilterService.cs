/*
 * Decides whether a property can be added to a filter without any port that the filter covers
 * going over a 30-byte budget. For each such port it gathers the distinct properties of every
 * uplink filter that also covers that port, adds the candidate, and sizes the set by field type. A
 * filter with no port selection is treated as covering every port.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    public class FilterService : IFilterService
    {
        private readonly ObservableCollection<Uplink> mUplinks;
        
        /// <summary>
        /// Built without a filter only so that its port list can be read; PortsOfFilter falls back
        /// to it.
        /// </summary>
        private readonly FilterPorts mFilterPorts = new FilterPorts((Filter)null);

        private IEnumerable<Filter> AllFilters => mUplinks.SelectMany(u => u.FiltersWithProperty);

        private IEnumerable<Port> AllPorts => mFilterPorts.AllPorts.Select(fp => fp.MyPort);

        public FilterService(ObservableCollection<Uplink> uplinks)
        {
            mUplinks = uplinks;
        }

        public bool CanAddProperty(Filter filter, BasicFilterProperty property)
        {
            // Returns true when the filter covers no ports, because All holds on an empty
            // sequence.
            return PortsOfFilter(filter).All(p =>
                ByteCountCheck(PortFilterProperties(p).Concat(new []{property})));
        }

        private IEnumerable<BasicFilterProperty> PortFilterProperties(Port port)
        {
            return AllFilters.Where(f => PortsOfFilter(f).Contains(port))
                .SelectMany(f => f.Filters)
                .Distinct();
        }

        private bool ByteCountCheck(IEnumerable<BasicFilterProperty> portFilterProperties)
        {
            return GetByteCount(portFilterProperties) <= 30;
        }

        /// <summary>
        /// Properties with an equivalent field type share bytes, so each group counts only its
        /// largest member. Example: two properties of one type sized 4 and 6, plus one of another
        /// type sized 2, give 6 + 2 = 8. Entries that are not FilterProperty add nothing.
        /// </summary>
        private int GetByteCount(IEnumerable<BasicFilterProperty> portFilterProperties)
        {
            return portFilterProperties.OfType<FilterProperty>()
                .GroupBy(fp => fp.GetEquivalentFieldType())
                .Sum(fg => fg.Max(fp => fp.GetByteCount()));
        }

        private IEnumerable<Port> PortsOfFilter(Filter filter)
        {
            var ports = filter.Filters.OfType<FilterPorts>().FirstOrDefault();
            return ports != null ? ports.ActivePorts : AllPorts;
        }
    }
}
