using System;

namespace ZALLETIA.Products.Platform.OsMasterMap.Osgml
{
    /// <summary>
    /// A factory class to identify the OS MasterMap features in a string.
    /// </summary>
    /// <remarks>
    /// The identification process generates statistics
    /// on the number of each OSGML member type found. It is designed to assist
    /// in tasks similar to loading all Network features from a string
    /// contained the whole Model OSGML.
    /// Each member's name and entire outer XML can be read from the returned OsgmlMember.
    /// See <see cref="OsgmlMember"/>, <see cref="OsgmlMemberType"/> and
    /// <see cref="OsgmlMemberFactory.Evaluate"/> for more details
    /// </remarks>
    public class OsgmlMemberFactory
    {
        private bool m_IncludeAddressPoint;
        private bool m_IncludeBoundary;
        private bool m_IncludeCartographic;
        private bool m_IncludeNetwork;
        private bool m_IncludeRoad;
        private bool m_IncludeRoadInformation;
        private bool m_IncludeTopographic;

        /// <summary>
        /// The array is indexed by the OsgmlMemberType value, and index 0 is taken to be Unknown.
        /// It has 8 slots, so a type value above 7 throws IndexOutOfRangeException.
        /// </summary>
        private long[] m_MemberCounts;
        private long m_SkippedCount;

        /// <summary>
        /// Constructs a default OsgmlMemberFactory with everything evaluating as true for inclusion.
        /// </summary>
        public OsgmlMemberFactory()
            : this(true, true, true, true, true, true, true)
        {
        }

        /// <summary>
        /// Constructs an OsgmlMemberFactory including only the specified OsgmlMemberTypes.
        /// </summary>
        /// <param name="memberTypes">OsgmlMemberTypes that should be included in the evaluation process.</param>
        public OsgmlMemberFactory(params OsgmlMemberType[] memberTypes)
        {
            // Types that are not listed stay excluded. With no arguments every type is excluded
            // and all recognised members count as skipped.
            foreach (OsgmlMemberType memberType in memberTypes)
            {
                switch (memberType)
                {
                    case OsgmlMemberType.AddressPoint:
                        {
                            IncludeAddressPoint = true;
                            break;
                        }

                    case OsgmlMemberType.Boundary:
                        {
                            IncludeBoundary = true;
                            break;
                        }

                    case OsgmlMemberType.Cartographic:
                        {
                            IncludeCartographic = true;
                            break;
                        }

                    case OsgmlMemberType.Network:
                        {
                            IncludeNetwork = true;
                            break;
                        }

                    case OsgmlMemberType.Road:
                        {
                            IncludeRoad = true;
                            break;
                        }

                    case OsgmlMemberType.RoadInformation:
                        {
                            IncludeRoadInformation = true;
                            break;
                        }

                    case OsgmlMemberType.Topographic:
                        {
                            IncludeTopographic = true;
                            break;
                        }

                    // Unknown, or any other unlisted value, throws, so only real feature types can
                    // be included.
                    default:
                        {
                            throw new ArgumentException("A " + memberType.ToString() + " is not a valid member type for the MemberFactory");
                        }
                }
            }
            ClearCounts();
        }

        /// <summary>
        /// Constructs an OsgmlMemberFactory including OsgmlMemberTypes specified by corresponding bool.
        /// </summary>
        /// <param name="includeAddressPoint">Inlcude AddressPoint OsgmlMemberTypes in filtering process</param>
        /// <param name="includeBoundary">Inlcude Boundary OsgmlMemberTypes in filtering process</param>
        /// <param name="includeCartographic">Inlcude Cartographic OsgmlMemberTypes in filtering process</param>
        /// <param name="includeNetwork">Inlcude Network OsgmlMemberTypes in filtering process</param>
        /// <param name="includeRoad">Inlcude Road OsgmlMemberTypes in filtering process</param>
        /// <param name="includeRoadInformation">Inlcude RoadInformation OsgmlMemberTypes in filtering process</param>
        /// <param name="includeTopographic">Inlcude Topographic OsgmlMemberTypes in filtering process</param>
        public OsgmlMemberFactory(bool includeAddressPoint,
            bool includeBoundary,
            bool includeCartographic,
            bool includeNetwork,
            bool includeRoad,
            bool includeRoadInformation,
            bool includeTopographic)
        {
            IncludeAddressPoint = includeAddressPoint;
            IncludeBoundary = includeBoundary;
            IncludeCartographic = includeCartographic;
            IncludeNetwork = includeNetwork;
            IncludeRoad = includeRoad;
            IncludeRoadInformation = includeRoadInformation;
            IncludeTopographic = includeTopographic;
            ClearCounts();
        }

        /// <summary>
        /// See <see cref="OsgmlMemberType"/>.
        /// </summary>
        public bool IncludeAddressPoint
        {
            get
            {
                return m_IncludeAddressPoint;
            }
            set
            {
                m_IncludeAddressPoint = value;
            }
        }

        /// <summary>
        /// See <see cref="OsgmlMemberType"/>.
        /// </summary>
        public bool IncludeBoundary
        {
            get
            {
                return m_IncludeBoundary;
            }
            set
            {
                m_IncludeBoundary = value;
            }
        }

        /// <summary>
        /// See <see cref="OsgmlMemberType"/>.
        /// </summary>
        public bool IncludeCartographic
        {
            get
            {
                return m_IncludeCartographic;
            }
            set
            {
                m_IncludeCartographic = value;
            }
        }

        /// <summary>
        /// See <see cref="OsgmlMemberType"/>.
        /// </summary>
        public bool IncludeNetwork
        {
            get
            {
                return m_IncludeNetwork;
            }
            set
            {
                m_IncludeNetwork = value;
            }
        }

        /// <summary>
        /// See <see cref="OsgmlMemberType"/>.
        /// </summary>
        public bool IncludeRoad
        {
            get
            {
                return m_IncludeRoad;
            }
            set
            {
                m_IncludeRoad = value;
            }
        }

        /// <summary>
        /// See <see cref="OsgmlMemberType"/>.
        /// </summary>
        public bool IncludeRoadInformation
        {
            get
            {
                return m_IncludeRoadInformation;
            }
            set
            {
                m_IncludeRoadInformation = value;
            }
        }

        /// <summary>
        /// See <see cref="OsgmlMemberType"/>.
        /// </summary>
        public bool IncludeTopographic
        {
            get
            {
                return m_IncludeTopographic;
            }
            set
            {
                m_IncludeTopographic = value;
            }
        }

        /// <summary>
        /// The number of OSGML members (features) skipped due to the inclusion settings
        /// </summary>
        public long SkippedCount
        {
            get
            {
                return m_SkippedCount;
            }
        }

        /// <summary>
        /// The total number of OSGML members (features) where the type is not skipped
        /// </summary>
        public long TotalMemberCount
        {
            get
            {
                long totalCount = 0;
                // Ignore the 0 (Unknown) element
                for (int index = 1; index < m_MemberCounts.Length; index++)
                {
                    totalCount += m_MemberCounts[index];
                }
                return totalCount;
            }
        }

        /// <summary>
        /// Clears the running count of OSGML member types.
        /// </summary>
        public void ClearCounts()
        {
            // The counts are replaced with a new array, so counts read earlier are not affected.
            m_MemberCounts = new long[8];
            m_SkippedCount = 0;
        }

        /// <summary>
        /// Get the number of OSGML members (features) of the specified type.
        /// </summary>
        public long GetMemberCount(OsgmlMemberType memberType)
        {
            // Unknown returns the number of nodes whose names matched no member tag.
            return m_MemberCounts[(int)memberType];
        }

        /// <summary>
        /// Attempts to identify and create the OsgmlMember from the name and outer XML, from 
        /// the string provided, of a node when found.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="outerXml"></param>
        /// <returns></returns>
        /// <remarks>Internal due to inconsistent use of OsgmlMember.XmlNode property.</remarks>
        protected internal virtual OsgmlMember Create(string name, string outerXml)
        {
            OsgmlMember result = null;
            // Check whether the name is one of the OSGML Member names
            OsgmlMember newMember = null;
            // Matching is exact and case-sensitive, including the "osgb:" prefix, so a different
            // prefix is counted as Unknown.
            switch (name)
            {
                case OsgmlMember.TagNameAddressPointMember:
                    {
                        newMember = new OsgmlMember(name, outerXml, OsgmlMemberType.AddressPoint);
                        break;
                    }
                case OsgmlMember.TagNameBoundaryMember:
                    {
                        newMember = new OsgmlMember(name, outerXml, OsgmlMemberType.Boundary);
                        break;
                    }
                case OsgmlMember.TagNameCartographicMember:
                    {
                        newMember = new OsgmlMember(name, outerXml, OsgmlMemberType.Cartographic);
                        break;
                    }
                case OsgmlMember.TagNameNetworkMember:
                    {
                        newMember = new OsgmlMember(name, outerXml, OsgmlMemberType.Network);
                        break;
                    }
                case OsgmlMember.TagNameRoadMember:
                    {
                        newMember = new OsgmlMember(name, outerXml, OsgmlMemberType.Road);
                        break;
                    }
                case OsgmlMember.TagNameRoadInformationMember:
                    {
                        newMember = new OsgmlMember(name, outerXml, OsgmlMemberType.RoadInformation);
                        break;
                    }
                case OsgmlMember.TagNameTopographicMember:
                    {
                        newMember = new OsgmlMember(name, outerXml, OsgmlMemberType.Topographic);
                        break;
                    }
            }

            if (newMember != null)
            {
                // if included
                if (Evaluate(newMember))
                {
                    result = newMember;
                    IncrementCount(newMember.MemberType);
                }
                else
                {
                    IncrementSkippedCount();
                }
            }
            else
            {
                // Unrecognised names return null and are counted under Unknown, not as skipped.
                IncrementCount(OsgmlMemberType.Unknown);
            }
            return result;
        }

        /// <summary>
        /// Evaluates the type of the specified OSGML member against the inclusion settings
        /// so that the member can be filtered or routed.
        /// </summary>
        /// <param name="member">The OsgmlMember whose type should be evaluated</param>
        /// <returns>Evaluates to true if the OsgmlMember should be included.</returns>
        protected internal virtual bool Evaluate(OsgmlMember member)
        {
            bool result = false;

            switch (member.MemberType)
            {
                case OsgmlMemberType.AddressPoint:
                    {
                        result = IncludeAddressPoint;
                        break;
                    }
                case OsgmlMemberType.Boundary:
                    {
                        result = IncludeBoundary;
                        break;
                    }
                case OsgmlMemberType.Cartographic:
                    {
                        result = IncludeCartographic;
                        break;
                    }
                case OsgmlMemberType.Network:
                    {
                        result = IncludeNetwork;
                        break;
                    }
                case OsgmlMemberType.Road:
                    {
                        result = IncludeRoad;
                        break;
                    }
                case OsgmlMemberType.RoadInformation:
                    {
                        result = IncludeRoadInformation;
                        break;
                    }
                case OsgmlMemberType.Topographic:
                    {
                        result = IncludeTopographic;
                        break;
                    }
                default:
                    {
                        result = false;
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// Increments the count of the parameter provided.
        /// </summary>
        /// <param name="memberType">the OsgmlMemberType to increment</param>
        /// <remarks>
        /// Internal due to need for stats to be reliable.
        /// </remarks>
        protected internal virtual void IncrementCount(OsgmlMemberType memberType)
        {
            // This has no overflow check, but a long count would not realistically overflow.
            m_MemberCounts[(int)memberType] += 1;
        }

        /// <summary>
        /// Increments the count of the OsgmlMemberType skipped due to inclusion settings
        /// </summary>
        /// <remarks>
        /// Internal due to need for stats to be reliable.
        /// </remarks>
        protected internal void IncrementSkippedCount()
        {
            m_SkippedCount += 1;
        }
    }
}
