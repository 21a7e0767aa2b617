/*
 * Groups integer connected-component IDs into merged regions. Each ConnectedRegion is a
 * duplicate-free list of IDs, and its smallest member serves as its ID. ConnectedRegions holds all
 * regions, finds the one containing a given ID, and hands out new IDs from a counter.
 */
using System;
using System.Collections.Generic;

namespace ContourMap
{
    //  一个连通区域，由连通分量的ID构成
    class ConnectedRegion : List<int>
    {
        //  连通区域的ID，取其中最小的连通分量ID
        protected int connected_region_id = int.MinValue;
        public int ConnectedRegionID
        {
            get
            {
                // int.MinValue means not yet computed. The minimum is found by a linear scan on
                // the first read and then cached; for example, {7, 3, 9} gives 3. An empty list
                // yields int.MaxValue.
                if (connected_region_id == int.MinValue)
                {
                    int min = int.MaxValue;
                    for (int i = 0; i < Count; i++)
                    {
                        if (this[i] < min)
                        {
                            min = this[i];
                        }
                    }
                    connected_region_id = min;
                }
                return connected_region_id;
            }
        }

        public ConnectedRegion()
            : base()
        {
        }

        public bool AddConnectedRegionID(int id)
        {
            // Returns true only when id is new; a duplicate leaves the list unchanged.
            if (this.IndexOf(id) == -1)
            {
                this.Add(id);
                return true;
            }
            return false;
        }


        //  将connected_region_id_list加入该类
        public bool AddConnectedRegionID(List<int> connected_region_id_list)
        {
            bool exist_id_already = false;
            for (int i = 0; i < connected_region_id_list.Count; i++)
            {
                int id = connected_region_id_list[i];
                if (IndexOf(id) != -1)
                {
                    exist_id_already = true;
                    break;
                }
            }

            // Merging happens only if the region already shares an ID with the list. Region {3, 5}
            // with {5, 7} gains 7 and returns true, while {8, 9} is ignored and returns false.
            if (exist_id_already)
            {
                bool is_vary = false;
                for (int i = 0; i < connected_region_id_list.Count; i++)
                {
                    int id = connected_region_id_list[i];
                    if (IndexOf(id) == -1)
                    {
                        Add(id);
                        is_vary = true;
                    }
                }

                return is_vary;
            }
            return false;
        }
    }

    //  由网格节点的连通域表构成
    class ConnectedRegions : List<ConnectedRegion>
    {
        //  为连通分量计数
        protected int connected_region_id_seed = 0;

        public ConnectedRegions()
            : base()
        {
            connected_region_id_seed = 0;
        }

        //  获取包含该id的连通区域，没有则返回空
        public ConnectedRegion GetConnectedRegionByID(int id)
        {
            for (int i = 0; i < Count; i++)
            {
                ConnectedRegion cr = this[i];
                if (cr.IndexOf(id) != -1)
                {
                    return cr;
                }
            }
            return null;
        }

        //  获取连通分量计数器
        public int AutoCreateConnectedRegionID()
        {
            // The seed starts at 0, so the first ID handed out is 1 and IDs stay positive.
            connected_region_id_seed++;
            return connected_region_id_seed;
        }
    }
}
