/*
 * Runs a per-turn countdown. A caller starts countdown through startInvokeRepeating, and each tick
 * lowers the shared timeLimit and shows it in the label for whoever's turn it is. When the game is
 * over or the client is disconnected, the timer stops. Outside PvP mode, reaching zero on the
 * opponent's turn reports a network error, and on our turn it sends a giveUp message. Start must
 * run before the first tick, because it binds both labels.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Nanolink;
public class TimeCountdown : MonoBehaviour 
{
    GameObject ui;

    Text selfRoundTimeText;
    Text adversaryRoundTimeText;

    [HideInInspector]
    public int timeLimit;

    // Use this for initialization
    void Start () 
    {
        // Both labels are looked up by child paths under the object named UI, and Start sets the
        // limit to 60.
        ui = GameObject.Find("UI");

        //绑定显示我方玩家时间
        GameObject selfTime = ui.transform.Find("Buttom/SelfInfo/RoundTime").gameObject;
        selfRoundTimeText = selfTime.GetComponent<Text>();

        //绑定显示对方玩家时间
        GameObject adversaryTime = ui.transform.Find("Header/AdversaryInfo/RoundTime").gameObject;
        adversaryRoundTimeText = adversaryTime.GetComponent<Text>();

        timeLimit = 60;
    }
	
	// Update is called once per frame
	void Update () 
    {
	    
	}

    void countdown()
    {
        // The decrement happens before the stop check, so a tick that finds the game over is reset
        // straight back to 60.
        timeLimit--;

        if (GameManager.isOver || NanoClient.isDisconnect())
        {
            CancelInvoke("countdown");
            timeLimit = 60;
            return;
        }

        // With a 1-second repeat rate, the first tick shows "59 s" and the label turns red at "10
        // s". It stays red until resetRoundTime sets it back to black.
        if (GameManager.curTurn == GameManager.userColor) //当前是我方回合
        {
            if (timeLimit <= 10)
            {
                selfRoundTimeText.color = Color.red;
            }

            selfRoundTimeText.text = timeLimit + " s";
        }
        else
        {
            if (timeLimit <= 10)
            {
                adversaryRoundTimeText.color = Color.red;
            }

            adversaryRoundTimeText.text = timeLimit + " s";


        }
        

        // In PvP mode this return skips the timeout handling, so the count can go below zero until
        // the game ends, the client disconnects or stopInvokeRepeating is called.
        if (NanoClient.getInt("mode", -1) == (int)GameMode.PvP) //双人模式
        {
            return;
        }

        //回合超时
        if (timeLimit == 0)
        {
            CancelInvoke("countdown");
            timeLimit = 60;

            // If the Game object or its GobangNetwork component is missing, this branch returns
            // without reporting anything.
            if (GameManager.curTurn != GameManager.userColor) //不是我方回合
            {
                //并显示网络异常
                if (GameManager.isOver == false)
                {
                    GameObject game = GameObject.Find("Game");
                    if (game == null)
                    {
                        return;
                    }
                    GobangNetwork gobangNetwork = game.GetComponent<GobangNetwork>();
                    if (gobangNetwork == null)
                    {
                        return;
                    }
                    gobangNetwork.onError("对手网络异常，超时断开");
                }
                return;
            }
			

            //发送认输
            Hashtable send = new Hashtable();
            send.Add("name", "giveUp");
            send.Add("v", (byte)1);
            NanoClient.send(GameSerialize.toBytes(send));

            GameManager.isOver = true;

            //关闭认输窗口
            GameObject giveUpWindows = ui.transform.Find("GiveUpWindows").gameObject;
            giveUpWindows.SetActive(false);

            //显示认输信息
            GameObject resultWindows = ui.transform.Find("ResultWindows").gameObject;
            GameObject result = resultWindows.transform.Find("Result").gameObject;
            GameObject gameOver = result.transform.Find("GameOver").gameObject;
            gameOver.GetComponent<Text>().text = "回合超时";
            resultWindows.SetActive(true);
        }
       
    }

    /// <summary>
    /// 开启计时器
    /// </summary>
    /// <param name="name">方法名</param>
    /// <param name="time">首次执行时间</param>
    /// <param name="repeatRate">重复执行间隔</param>
    public void startInvokeRepeating(string name,float time,float repeatRate)
    {
        // Any pending repeat of the same method is cancelled first, so calling this again does not
        // stack two timers.
        if (IsInvoking(name))
        {
            CancelInvoke(name);
        }
        timeLimit = 60;
        InvokeRepeating(name, time, repeatRate);
    }

    public void stopInvokeRepeating(string name)
    {
        // Only a running timer is cancelled and reset; otherwise timeLimit is left unchanged.
        if (IsInvoking(name) == false)
        {
            return;
        }
        CancelInvoke(name);
        timeLimit = 60;
    }

    //重置回合时间
    public void resetRoundTime()
    {
        // This restores both labels, their colours and the counter, but it does not cancel the
        // timer.
        selfRoundTimeText.color = Color.black;
        selfRoundTimeText.text = "60 s";

        adversaryRoundTimeText.color = Color.black;
        adversaryRoundTimeText.text = "60 s";

        timeLimit = 60;
    }
}
