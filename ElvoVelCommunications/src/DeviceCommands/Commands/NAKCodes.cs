namespace ElvoVel.Communications.DeviceCommands.Commands
{
    /// <summary>
    /// NAK Codes retrned from commands
    /// </summary>
    public enum NAKCodes
    {
        /// <summary>
        /// No error
        /// </summary>
        CMD_OK = 0,
        /// <summary>
        /// An error has occurred during the CRC/checksum check 
        /// </summary>
        NAK_CRC_ERROR = 1,
        /// <summary>
        /// At least one wrong parameter in the size or format of the packet 
        /// </summary>
        NAK_WRONG_PACKET_LENGTH = 2,
        /// <summary>
        /// After the timeout of the serial RS232 port a NAK will be sent to the deveice
        /// </summary>
        NAK_TIMEOUT_RS232 = 3,
        /// <summary>
        /// The command is not valid or implemented
        /// </summary>
        NAK_UNIMPLEMENTED_COMMAND = 4,
        /// <summary>
        /// The device has been blocked due to closing the enabling key errors
        /// </summary>
        NAK_DEVICE_BLOCKED = 5,
        /// <summary>
        /// The enabling key is wrong
        /// </summary>
        NAK_INCORRECT_ENABLING_KEY = 6,
        /// <summary>
        /// The device has not been enabled
        /// </summary>
        NAK_DEVICE_NOT_ENABLED = 7,
        /// <summary>
        /// The device has closing the enabling key errors for last blocking
        /// </summary>
        NAK_ENABLE_ATTEMPTS_EXCEEDED = 8,
        /// <summary>
        /// The device is ‘stonned’, and there is no communication with the device or the device is erroneous
        /// </summary>
        NAK_DEVICE_STONNED = 9,
        /// <summary>
        /// The synchro byte has not bee received in time
        /// </summary>
        NO_SYNCHRO_BYTE_DETECTED = 0x10,
        /// <summary>
        /// The command has been sent with an error in the packet size
        /// </summary>
        WRONG_TX_PACKET_LENGTH = 17,
        /// <summary>
        /// The vehicle has not replied in time
        /// </summary>
        TIMEOUT_ISO_KWS = 18,
        /// <summary>
        /// Error receiving packets during ISO-SAE-CAN communication mode
        /// </summary>
        ISO_SAE_CAN_PACKET_RX_ERROR = 19,
        /// <summary>
        /// Error transmitting packets during ISO-SAE-CAN communication mode
        /// </summary>
        ISO_SAE_CAN_PACKET_TX_ERROR = 20,
        /// <summary>
        /// The address has not been received from the ECU after the initial Address phase
        /// </summary>
        TIMEOUT_ISO_NOT_ADDRESS = 21,
        /// <summary>
        /// The packet sent was incomplete 
        /// </summary>
        TIMEOUT_ISO4_PACKET = 22,
        /// <summary>
        /// K-line communications fault
        /// </summary>
        K_LINE_CC_ERROR = 23,
        /// <summary>
        /// Short to ground on K-line
        /// </summary>
        NAK_ISO_LINE_CC_GND = 24,
        /// <summary>
        /// Short to battery on K-line
        /// </summary>
        NAK_ISO_LINE_CC_BAT = 25,
        /// <summary>
        /// Incorrect K-line selection
        /// </summary>
        NAK_INCORRECT_K_LINE = 26,
        /// <summary>
        /// Selected CAN interface not confirmed by read VIN type
        /// </summary>
        INCORRECT_CAN_INTERFACE = 27,
        /// <summary>
        /// The protocol is not yet implemented
        /// </summary>
        NAK_UNIMPLEMENTED_PROTOCOL = 28,
        /// <summary>
        /// The vehicle has not replied in time
        /// </summary>
        NAK_GENERAL_TIMEOUT = 29,
        /// <summary>
        /// Error receiving packets in SAE mode (With Collision conditions)
        /// </summary>
        SAE_RX_ERROR_CON_IFR = 30,
        /// <summary>
        /// Error receiving packets in SAE mode (Without Collision conditions)
        /// </summary>
        SAE_RX_ERROR_SIN_IFR = 31,
        /// <summary>
        /// No packets have been received in SAE mode (With Collision conditions)
        /// </summary>
        SAE_NO_RESPONSE_CON_IFR = 32,
        /// <summary>
        /// No packets have been received in SAE mode (Without Collision conditions)
        /// </summary>
        SAE_NO_RESPONSE_SIN_IFR = 33,
        /// <summary>
        /// The number of collision conditions in SAE mode has been exceeded
        /// </summary>
        SAE_TOO_MANY_COLLISIONS = 34,
        /// <summary>
        /// An error has occurred during the CRC/checksum check in SAE mode 
        /// </summary>
        SAE_RESPONSE_ERROR_CRC = 35,
        /// <summary>
        /// Communication problem between HHT and Analog card
        /// </summary>
        ZETEC_INTERNAL_COMM_ERROR = 0x24,
        /// <summary>
        /// CAN transmission time out
        /// </summary>
        CAN_TX_TIMEOUT = 37,
        /// <summary>
        /// CAN reception time out 
        /// </summary>
        CAN_RX_TIMEOUT = 38,
        /// <summary>
        /// CAN transmit or receive failure
        /// </summary>
        CAN_BUS_ERROR = 39,
        /// <summary>
        /// RS Buffers overrun
        /// </summary>
        NAK_BUFFER_OVERRUN = 40,
        /// <summary>
        /// CAN OpMode Time out
        /// </summary>
        CAN_OPMODE_TIMEOUT = 41,
        /// <summary>
        /// Problem with flow control trying to communicate with CAN
        /// </summary>
        CAN_NO_FLOW_CONTROL_ACK = 42,
        /// <summary>
        /// CAN sending not acomplished
        /// </summary>
        CAN_TX_FAIL = 43,
        /// <summary>
        /// Received packet with no response
        /// </summary>
        RX_PACKET_NO_RESPONSE = 44,
        /// <summary>
        /// Transmition General error
        /// </summary>
        TX_GENERAL_ERROR = 45,
        /// <summary>
        /// Reception General error
        /// </summary>
        RX_GENERAL_ERROR = 46,
        /// <summary>
        /// After some seconds without communication for the end of SAE interface
        /// </summary>
        SAE_EOD_ERROR = 47,
        /// <summary>
        /// Flash error
        /// </summary>
        NAK_CRC_FLASH_ERROR = 48,
        /// <summary>
        /// Programing not Init - Init not received
        /// </summary>
        NAK_PROGRAMMING_NOT_OPEN = 49,
        /// <summary>
        /// Adress fuera de rango - Flash programation
        /// </summary>
        NAK_ADDRESS_OUT_OF_RANGE = 50,
        /// <summary>
        /// See NAK_CRC_FLASH_ERROR - General flash verifications Error
        /// </summary>
        NAK_FLASH_VERIFICACION_ERROR = 51,
        /// <summary>
        /// Error with UPA configuration
        /// </summary>
        NAK_ERROR_CONFIGURACION_SCOPE = 0x40,
        /// <summary>
        /// CAN CC on UPA debuging
        /// </summary>
        NAK_SCOPE_CAN_CC_BATTERY = 65,
        /// <summary>
        /// Incorrect L-line selection
        /// </summary>
        NAK_INCORRECT_L_LINE = 80,
        /// <summary>
        /// Incorrect L-line voltage level
        /// </summary>
        NAK_INCORRECT_LINE_VOLTAGE = 81,
        /// <summary>
        /// L-line fault when sending 5V
        /// </summary>
        NAK_L_LINE_CC_BAT_ERROR = 82,
        /// <summary>
        /// Unknown Error
        /// </summary>
        NAK_UNKNOWN_ERROR_RX = 97,
        /// <summary>
        /// Unknown Error
        /// </summary>
        NAK_UNKNOWN_ERROR_TX = 98,
        /// <summary>
        /// Unknown Error
        /// </summary>
        NAK_UNKNOWN_ERROR = 99,
        /// <summary>
        /// The device is busy - please try again later
        /// </summary>
        NAK_DEVICE_BUSY = 100,
        /// <summary>
        /// The device is still in error condition
        /// </summary>
        NAK_DEVICE_PROCESSING = 101,
        /// <summary>
        /// The software version does not support this command
        /// </summary>
        NAK_WRONG_VERSION = 102,
        /// <summary>
        /// The tool cannot listen to the bus - the configuration file is missing or corrupted
        /// </summary>
        NAK_CONFIG_FILE_MISSING = 103,
        /// <summary>
        /// The ignition has been switch off during the communication
        /// </summary>
        NAK_IGNITION_OFF = 104,
        /// <summary>
        /// Read only - bad VIN number
        /// </summary>
        NAK_VIN_READ_VIN_NOT_PRESENT_OR_INVALID = 105,
        /// <summary>
        /// Read only - no ECU replys
        /// </summary>
        NAK_VIN_READ_NO_ECU_REPLIED = 106,
        /// <summary>
        /// The communications came with an unsatisfactory preconditions
        /// </summary>
        NAK_INVALID_PRECONDITIONS = 0x6B,
        /// <summary>
        /// The ignition has started and there is communication
        /// </summary>
        NAK_IGNITION_ON = 108,
        /// <summary>
        /// Unknown error
        /// </summary>
        NAK_INTERNAL_ERROR = 109,
        /// <summary>
        /// The device is in an error mode and the command is different than 
        /// 		  RESET or it is not asking for the error code 
        /// </summary>
        NAK_DEVICE_IN_ERROR_MODE = 110,
        /// <summary>
        /// The module must be licensed to accept this functionality
        /// </summary>
        NAK_MODULE_NOT_ENABLED = 111,
        /// <summary>
        /// One parameter was wrong in the command
        /// </summary>
        NAK_ERROR_IN_PARAMETER = 112,
        /// <summary>
        /// The hardware does not match the configuration
        /// </summary>
        NAK_INCORRECT_HARDWARE = 113
    }
}
