/*
 * Parses a dash-separated customer spec into a customer type, a position index and a list of food
 * ids; the ShowCustomer guide action uses it.
 */
using System;
using System.Collections.Generic;

public class CustomerConfig
{
    public int customerType;
    public int posIndex;
    public List<int> foods = new List<int>();

    /// <summary>
    /// For example, "1-1-1,201" gives type 1, posIndex 1 and foods [1, 201]. Null, empty or fewer
    /// than three dash parts leaves the defaults (0, 0, empty list). A type or index that fails to
    /// parse becomes 0, and food entries that don't parse or are not positive are dropped.
    /// </summary>
    public static CustomerConfig Parse(string config)
    {
        CustomerConfig cConfig = new CustomerConfig();
        if (!string.IsNullOrEmpty(config))//1-1-1,201
        {
            string[] confs = config.Split(new char[] { '-' });
            if (confs.Length >= 3)
            {
                int.TryParse(confs[0], out cConfig.customerType);
                int.TryParse(confs[1], out cConfig.posIndex);
                string[] foodConfs = confs[2].Split(new char[] { ',' });
                for (int i = 0; i < foodConfs.Length; i++)
                {
                    int foodId = -1;
                    if (int.TryParse(foodConfs[i], out foodId) && foodId > 0)
                    {
                        cConfig.foods.Add(foodId);
                    }
                }
            }
        }

        return cConfig;
    }
}
