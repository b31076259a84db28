/*
 * Converts game messages between Hashtables and byte packets for the network client. toBytes picks
 * a packet layout from the table's "name" key and writes a command id followed by that message's
 * fields. fromBytes reads the id back, reads the same fields in the same order and rebuilds a
 * table with the same keys. The two switches must stay in step: a field added, dropped or
 * reordered on one side shifts every later read on the other.
 */
using System.Collections;
using UnityEngine;

public class GameSerialize : MonoBehaviour {

    //命令定义
    const byte CMD_HANDSHAKE   = 0; //握手数据包
    const byte CMD_PIECE       = 1; //放子数据包
    const byte CMD_LOSE        = 2; //游戏结束数据包
    const byte CMD_EMOJI       = 3; //聊天数据包
    const byte CMD_GAMEVERSION = 4; //游戏版本包
    const byte CMD_GIVEUP      = 5; //认输数据包
    const byte CMD_OFFENSIVE   = 6; //先手数据包

    /**
     * @brief 序列化
     */
    public static byte[] toBytes(Hashtable values) {
        // Each case writes the command id, then the fields. An unknown name writes nothing, and
        // the bytes of the empty writer are returned.
        NanoBuffers.NanoWriter writer = new NanoBuffers.NanoWriter(0);
        // A table without a "name" key yields null here. No case matches null, so it falls to the
        // logging default.
        string name = (string)values["name"];
        switch (name) {
            case "handshake" :
                writer.putInt(CMD_HANDSHAKE)
                      .putString((string)values["v"]); //version
                break;
            case "piece" :
                // Field order x, y, turn must equal the read order in fromBytes.
                writer.putInt(CMD_PIECE)
                      .putInt((int)values["x"])
                      .putInt((int)values["y"])
                      .putString((string)values["turn"]);
                break;
            case "lose" :
                // Unboxing requires the stored value to be a boxed byte; a boxed int such as 1
                // throws InvalidCastException, so callers store Convert.ToByte(1) or the result of
                // byte.Parse.
                writer.putInt(CMD_LOSE)
                      .putInt((byte)values["v"]);
                break;
            case "emoji" :
                writer.putInt(CMD_EMOJI)
                      .putInt((byte)values["index"]);
                break;
            case "gameVersion" :
                writer.putInt(CMD_GAMEVERSION)
                      .putInt((int)values["version"]);
                break;
            case "giveUp" :
                writer.putInt(CMD_GIVEUP)
                      .putInt((byte)values["v"]);
                break;
            case "offensive" :
                writer.putInt(CMD_OFFENSIVE)
                      .putInt((byte)values["v"]);
                break;
            default :
                Debug.Log("GameSerialize::toBytes 未支持的命令: "+name);
                break;
        }
        return writer.getBytes();
    }

    /**
     * @brief 反序列化
     */
    public static Hashtable fromBytes(byte[] buf) {
        // Builds a table with the same keys and value types that toBytes reads, so the result can
        // be passed straight back to toBytes.
        NanoBuffers.NanoReader reader = new NanoBuffers.NanoReader(buf);
        Hashtable values = new Hashtable();
        byte command;
        // The command id comes first, and the remaining reads depend on it.
        reader.getInt(out command);
        switch (command) {
            case CMD_HANDSHAKE :
                string version;
                reader.getString(out version);
                values.Add("name", "handshake");
                values.Add("v", version);
                break;
            case CMD_PIECE :
                int x, y;
                string turn;
                reader.getInt(out x);
                reader.getInt(out y);
                reader.getString(out turn);
                values.Add("name", "piece");
                values.Add("x", x);
                values.Add("y", y);
                values.Add("turn", turn);
                break;
            case CMD_LOSE :
                byte lv;
                reader.getInt(out lv);
                values.Add("name", "lose");
                values.Add("v", lv);
                break;
            case CMD_EMOJI :
                byte emojiIndex;
                reader.getInt(out emojiIndex);
                values.Add("name", "emoji");
                values.Add("index", emojiIndex);
                break;
            case CMD_GAMEVERSION :
                int gameVersion;
                reader.getInt(out gameVersion);
                values.Add("name", "gameVersion");
                values.Add("version", gameVersion);
                break;
            case CMD_GIVEUP :
                byte gv;
                reader.getInt(out gv);
                values.Add("name", "giveUp");
                values.Add("v", gv);
                break;
            case CMD_OFFENSIVE :
                byte ov;
                reader.getInt(out ov);
                values.Add("name", "offensive");
                values.Add("v", ov);
                break;
            // An unknown id leaves the table empty, so a caller reading "name" gets null.
            default :
                Debug.Log("GameSerialize::fromBytes 未支持的命令: "+command);
                break;
        }
        return values;
    }

}
