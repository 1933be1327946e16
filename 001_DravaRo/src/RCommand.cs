/*
 * Named numeric codes, grouped by the data they concern, with the same member names as WCommand
 * but different values: TEST_LED is 129 here and 33 there. Every value is set explicitly and no
 * two members share one, so members can be reordered freely, but editing a number changes what
 * that member casts to and from.
 */
using System.Management;
using System.Windows;
using System.Windows.Threading;

namespace DravaRo
{
    public enum RCommand
    {
        TEST_LED           = 129,
        TEST_BUZZER        = 130,
        GET_SINGLE_READ    = 135,


        GET_PATROL_COUNT   = 54,
        GET_PATROL_RECORD  = 56,
        CLEAR_PATROL_RECORD = 113,
        GET_HIT_COUNT      = 61,
        GET_HIT_RECORD     = 58,
        CLEAR_HIT_RECORD   = 118,
        SET_DEVICE_TIME    = 132,
        GET_DEVICE_TIME    = 50,
        SET_ALARM          = 134,
        CLEAR_ALARM        = 102,
        SET_DEVICE_ID      = 131,
        GET_DEVICE_ID      = 52,
        CLEAR_DEVICE_ID    = 103,
        SET_DEVICE_TYPE    = 133,
        GET_DEVICE_TYPE    = 97,
        CLEAR_DEVICE_TYPE  = 101,

        GET_WORKER_COUNT   = 151,
        SET_WORKER_COUNT   = 152,
        SET_WORKER_INFO    = 136,
        GET_WORKER_INFO    = 99,
        CLEAR_WORKER_INFO  = 104,
        
        GET_ROUTE_COUNT    = 153,
        SET_ROUTE_COUNT    = 154,

        GET_PLACE_COUNT    = 155,
        SET_PLACE_COUNT    = 156,
        SET_PLACE_INFO     = 137,
        GET_PLACE_INFO     = 100,
        CLEAR_PLACE_INFO   = 105,

        SET_DEVICE_VERSION = 106,         
        GET_DEVICE_VERSION = 107,
        CLEAR_DEVICE_VERSION = 108,

        SET_COMPANY_NAME    = 145,
        GET_COMPANY_NAME    = 146,
        CLEAR_COMPANY_NAME  = 147,
        SET_COMPANY_PHONE   = 148,
        GET_COMPANY_PHONE   = 149,
        CLEAR_COMPANY_PHONE = 150,

        /// <summary>
        /// The values here run from 50 (GET_DEVICE_TIME) to 157 (CLEAR_CHIP), so each fits in one
        /// byte.
        /// </summary>
        CLEAR_CHIP = 157
    }
}
