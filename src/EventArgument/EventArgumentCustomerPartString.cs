/*
 * Maps customer types, body parts and animation states to sprite and animation clip names through
 * fixed lookup tables. Each GetName turns its enum arguments into table indices and checks their
 * range. When an index falls outside that range, it logs an error and returns an empty string.
 */
using UnityEngine;

namespace EventArgument
{
    public class CustomerPartString
    {
        /// <summary>
        /// [customerType][partTpe]
        /// </summary>
        public static string[][] m_List = 
        {
            new string[]{"none","none","none"},
            new string[]{"WGCustomer1FullBody","WGCustomer1EyeNormal","WGCustomer1EyeHappy"},
            new string[]{"WGCustomer2FullBody","WGCustomer2EyeNormal","WGCustomer2EyeHappy"},
            new string[]{"WGCustomer3FullBody","WGCustomer3EyeNormal","WGCustomer3EyeHappy"}
        };


        /// <summary>
        /// The row index comes from the customer type and the column from the part type; columns
        /// run full body, normal eyes, happy eyes.
        /// </summary>
        public static string GetName(ECustomerType customer_type, ECustomerPartType part_type)
        {
            string return_value = string.Empty;
            int customer_type_int = (int)customer_type;
            // Only customer values 0 to 2 pass this check.
            if(customer_type_int <0 || customer_type_int >= 3)
            {
                Debug.LogError("out of range");
                return string.Empty;
            }            
            int part_type_int = (int)part_type;
            if((int)part_type < 0 || (int)part_type > 2)
            {
                Debug.LogError("undefined");
                return string.Empty;
            }
            return_value = m_List[customer_type_int][part_type_int];
            return return_value;
        }
    }




    public class CustomerAnimationName
    {

        /// <summary>
        /// Indexed [customer row][animation][facing]; column 0 of each row is a "NONE" placeholder,
        /// and the last index picks front (0) or back (1).
        /// </summary>
        public static string[][][] m_List = 
        {
            new string[][]{new string[]{"NONE","NONE"},new string[]{"waitflont","waitback"},new string[]{"walk","backwalk"}, new string[]{"runFlont", "runBack"},  new string[]{ "glad" , "glad"}},
            new string[][]{new string[]{"NONE","NONE"},new string[]{"WGCustomer1Wait","WGCustomer1WaitBack"},new string[]{"WGCustomer1Walk","WGCustomer1WalkBack"},new string[]{"WGCustomer1Run","WGCustomer1RunBack"},new string[]{ "WGCustomer1Glad" , "WGCustomer1Glad"}},
            new string[][]{new string[]{"NONE","NONE"},new string[]{"WGCustomer2Wait","WGCustomer2WaitBack"},new string[]{"WGCustomer2Walk","WGCustomer2WalkBack"},new string[]{"WGCustomer2Run","WGCustomer2RunBack"},new string[]{ "WGCustomer2Glad" , "WGCustomer2Glad"}},
            new string[][]{new string[]{"NONE","NONE"},new string[]{"WGCustomer3Wait","WGCustomer3WaitBack"},new string[]{"WGCustomer3Walk","WGCustomer3WalkBack"},new string[]{"WGCustomer3Run","WGCustomer3RunBack"},new string[]{ "WGCustomer3Glad" , "WGCustomer3Glad"}},

        };
        public static string GetName(EEventType OrderEventType,ECustomerType customer_type, OrderIsland1Character.AnimationType animat_type, bool isFront)
        {
            string return_value = string.Empty;
            int customer_type_int=0;
            // Orders outside any event always use row 0, the generic clip names, whatever customer
            // type is passed.
            if(OrderEventType == EEventType.EET_None)
            {
                  customer_type_int = 0;

            }
            else
            {
                 customer_type_int = (int)customer_type;
            }
            if(customer_type_int <0 || customer_type_int >= 3)
            {
                Debug.LogError("out of range");
                return string.Empty;
            }            
            // Shifted by one to skip the placeholder column, so animation value 0 reads index 1
            // (the wait pair) and value 3 reads index 4 (the glad pair); values -1 to 3 pass.
            int animat_type_int = (int)animat_type + 1;
            if(animat_type_int <0 || animat_type_int > 4 )
            {
                Debug.LogError("out of range");
                return string.Empty;
            }
            int isFront_int = -1;
            // Front selects the first clip of the pair and back the second; for the row 0 walk
            // pair, true gives "walk" and false gives "backwalk".
            if(isFront == true)
            {
                isFront_int = 0;
            }
            else
            {
                isFront_int = 1;
            }
            return_value = m_List[customer_type_int][animat_type_int][isFront_int];
            return return_value;
        }
    }

}
