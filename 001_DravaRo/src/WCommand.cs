/*
 * A second set of named numeric codes with the same 41 member names as RCommand, each mapped to
 * its own distinct value. A cast between the two enums by number does not keep the name:
 * (RCommand)(int)WCommand.TEST_LED gives 33, which no RCommand member holds, so a conversion that
 * keeps meaning has to go by member name.
 */
using System.Management;
using System.Windows;
using System.Windows.Threading;

namespace DravaRo
{
    public enum WCommand
    {
        TEST_LED = 33,
        TEST_BUZZER = 32,
        GET_SINGLE_READ = 39,

        GET_PATROL_COUNT = 53,
        GET_PATROL_RECORD = 55,
        CLEAR_PATROL_RECORD = 112,
        GET_HIT_COUNT = 60,
        GET_HIT_RECORD = 57,
        CLEAR_HIT_RECORD = 117,
        /// <summary>
        /// SET_DEVICE_TIME is 163, the largest value here; every other member lies between 17 and
        /// 117.
        /// </summary>
        SET_DEVICE_TIME = 163,
        GET_DEVICE_TIME = 49,
        SET_ALARM = 38,
        CLEAR_ALARM = 86,
        SET_DEVICE_ID = 42,
        GET_DEVICE_ID = 51,
        CLEAR_DEVICE_ID = 87,
        SET_DEVICE_TYPE = 37,
        GET_DEVICE_TYPE = 81,
        CLEAR_DEVICE_TYPE = 85,

        GET_WORKER_COUNT = 23,
        SET_WORKER_COUNT = 24,
        SET_WORKER_INFO = 40,
        GET_WORKER_INFO = 83,
        CLEAR_WORKER_INFO = 88,
        
        GET_ROUTE_COUNT = 25,
        SET_ROUTE_COUNT = 26,

        GET_PLACE_COUNT = 27,
        SET_PLACE_COUNT = 28,
        SET_PLACE_INFO = 41,
        GET_PLACE_INFO = 84,
        CLEAR_PLACE_INFO = 89,

        SET_DEVICE_VERSION = 90,
        GET_DEVICE_VERSION = 91,
        CLEAR_DEVICE_VERSION = 92,

        SET_COMPANY_NAME = 17,
        GET_COMPANY_NAME = 18,
        CLEAR_COMPANY_NAME = 19,
        SET_COMPANY_PHONE = 20,
        GET_COMPANY_PHONE = 21,
        CLEAR_COMPANY_PHONE = 22,
        CLEAR_CHIP = 29
    }
}
