/*
 * Enumerates the keys passed through KeyChangeEvent. Undefinded is -1, so the channel keys F1 to
 * TalkBack take 0 to 14 implicitly. Two tone-switch values follow, then fixed codes between 0x1000
 * and 0x10F5, then high bases for level and shift keys.
 */
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System;

    [Flags]
    public enum Key
    {
        //Special
        Undefinded = -1,

        // Channel Keys
        F1,
        /// <summary>
        /// F2 to TalkBack get their values by position, so inserting a member in this run renumbers
        /// every later one.
        /// </summary>
        F2,
        F3,
        F4,
        Channel1Output,
        Channel1Input,
        Store,
        ExtendedRange,
        Function,
        Channel2Output,
        Channel2Input,
        FrequencyDecrease,
        FrequencyIncrease,
        TalkForward,
        TalkBack,            

        // function keys
        Channel1ToneSwitch = 0x00000040, // 64

        Channel2ToneSwitch = 0x00000080, // 128

        //Calibration 
        StartNeptun = 0x00001000, // 4096
        Ch1ToneWarble = 0x0000108A, // 4234
        Ch1WaveFile = 0x0000108B, // 4235
        Ch1Mic1_2 = 0x0000108C, // 4236
        Ch1Cd1_2 = 0x0000108D, // 4237
        Ch1NBN = 0x0000108E, // 4238
        /// <summary>
        /// 0x1096 is 4246, between Ch2NBN at 4245 and Ch1LeftInsert at 4247.
        /// </summary>
        Ch1RightInsert = 0x00001096,
        Ch1LeftInsert = 0x00001097, // 4247
        Ch1BoneR_L = 0x00001098, // 4248
        Ch1FF1_2 = 0x00001099, // 4249
        /// <summary>
        /// The channel 2 codes skip 0x1090 and 0x1091 before Ch2WaveFile.
        /// </summary>
        Ch2ToneWarble = 0x0000108F, // 4239
        Ch2WaveFile = 0x00001092, // 4242
        Ch2Mic1_2 = 0x00001093, // 4243
        Ch2Cd1_2 = 0x00001094, // 4244
        Ch2NBN = 0x00001095, // 4245
        Ch2MaskOn_Off = 0x0000109E, // 4254
        Ch2Off = 0x0000109F, // 4255
        Ch2RightInsert = 0x0000109A, // 4250
        Ch2LeftInsert = 0x0000109B, // 4251
        Ch2BoneR_L = 0x0000109C, // 4252
        Ch2FF1_2 = 0x0000109D, // 4253
        StepSize = 0x000010E9, // 4329
        Ext_Range = 0x000010EA, // 4330
        Sync = 0x000010EB, // 4331
        StoreData = 0x000010F0, // 4336
        NoResp = 0x000010F1, // 4337
        TF = 0x000010F2, // 4338
        TB = 0x000010F3, // 4339
        Monitor1_2 = 0x000010F4, // 4340

        ShiftKey = 0x00001010,
        TestSetup = 0x00001086,
        Tests = 0x00001087,
        DelPoint = 0x0000102E,
        SaveSesion = 0x000010F5,
        Print = 0x0000102A,
        
        

        /// <summary>
        /// Func1 to Func8 take consecutive codes, 0x1070 to 0x1077, that is 4208 to 4215.
        /// </summary>
        Func1 = 0x00001070,
        Func2 = 0x00001071,
        Func3 = 0x00001072,
        Func4 = 0x00001073,
        Func5 = 0x00001074,
        Func6 = 0x00001075,
        Func7 = 0x00001076,
        Func8 = 0x00001077, // 4215

        Ch1LevelUp = 0x00001026,
        Ch1LevelDown = 0x00001028,
        Ch2LevelUp = 0x00001021,
        Ch2LevelDown = 0x00001022,

        /// <summary>
        /// These differ from Channel1ToneSwitch and Channel2ToneSwitch above (64 and 128); here the
        /// values are 4110 and 4111.
        /// </summary>
        Ch1ToneSwitch = 0x0000100E,
        Ch2ToneSwitch = 0x0000100F,

        Ch1Man_Rev = 0x000010EC, // 4332
        Ch1Single_Multi = 0x000010ED, // 4333
        Ch2Man_Rev = 0x000010EE, // 4334
        Ch2Sim_Alt = 0x000010EF, // 4335
        
        Up = 0x00001025,
        Down = 0x00001027,

        // special
        Channel1Level = 0x00004000, //  Add the channel of the level to get that key.
        /// <summary>
        /// Channel2Level sits 0x1000 (4096) above Channel1Level, so a channel 1 key such as 0x4000
        /// + 100 = 0x4064 (16484) stays below it only while the added value is under 4096.
        /// </summary>
        Channel2Level = 0x00005000, //  Add the channel of the level to get that key.
        /// <summary>
        /// 0x8000 is a single bit and the highest value in the enum.
        /// </summary>
        Shift = 0x00008000,
    }                
}
