/*
 * Builds the behaviour tree for guide customers. A switch node reads ai.state on every tick and
 * runs the subtree for that state. The state moves from EnterRoom to AtBar, Leave and then
 * OutRoom, and each move is made by a ChangeState call inside the subtree that is running. Unlike
 * the takeout tree, the customer appears directly on its assigned dine area tile instead of
 * walking there. Shared building blocks (root, LeaveRoom, settleAccountsRoot, DecPatienceRoot) are
 * inserted through Clone() wherever they are reused.
 */
using System.Collections.Generic;
using JALDATIX.Framework;
using UnityEngine;

public class AICustomerGuide : AICustomer
{
	public override void Build()
    {
        {
            // Sets the exit as the walk target and then walks until the customer arrives; only the
            // Leave state uses it.
            var root = BTreeSequenceNode.Create("WalkToExit", new List<BTreeBaseNode>()
            {
                BTreeActionNode.Create("SetTargetExit", AICustomerAction.WalkOutRoom),
                BTreeActionNode.Create("Walking", AICustomerAction.WalkToAim)
            });

            // Celebrates, waits for the celebration to end, then switches to the Leave state and
            // returns BREAK instead of SUCCESS.
            var LeaveRoom = BTreeSequenceNode.Create("LeaveRoom", new List<BTreeBaseNode>()
            {
                BTreeActionNode.Create("Celebrate", AICustomerAction.CelebrateAction),
                BTreeActionNode.Create("CelebrateEnded", AICustomerAction.CelebrateEndedAction),
                BTreeActionNode.Create("ChangeStateToLeave", (input, dt) =>
                {
                    Debug.Log("BTree: LeaveRoom SetState called.");
                    var ai = (AICustomer)input;
                    ai.ChangeState(CustomerState.Leave);
                    return BTreeResult.BREAK;
                }),
            });

            // If NeedCheckout succeeds, the customer waits 0.5 seconds, asks to check out and then
            // runs LeaveRoom. Otherwise the order is cancelled before LeaveRoom. Both branches end
            // by changing the state to Leave.
            var settleAccountsRoot = BTreeConditionNode.Create("TrySettleAccounts",
                    BTreeActionNode.Create("NeedCheckout", AICustomerAction.NeedCheckout),
                    BTreeSequenceNode.Create("SettleAccounts", new List<BTreeBaseNode> {
                        BTreeDelayNode.Create("DelayTime", 0.5f),
                        BTreeActionNode.Create("ReadyCheckout", AICustomerAction.AskToCheckout),
                        LeaveRoom.Clone(),
                }),
                // else
                BTreeSequenceNode.Create("Leave", new List<BTreeBaseNode> {
                    BTreeActionNode.Create("CancelOrder", AICustomerAction.CancelOrder),
                    LeaveRoom.Clone()
                }));

            // While DecPatience succeeds, the null branch applies; once patience reaches 0 or
            // below, the settle-accounts logic runs.
            BTreeBaseNode DecPatienceRoot = BTreeConditionNode.Create("DecPatienceRoot", BTreeActionNode.Create("DecPatience", AICustomerAction.DecPatience), null,  settleAccountsRoot.Clone());

            var enterRoom = BTreeSequenceNode.Create("EnterRoom", new List<BTreeBaseNode> {
                BTreeActionNode.Create("Appear", (input, dt)=>{
                    var ai = (AICustomer)input;
                    // Requires ai.number and its dineArea to be assigned before EnterRoom runs.
                    // The area is reserved with Order and the customer spawns on its tile with the
                    // flag false.
                    ai.number.dineArea.Order();
					ai.customer.dineArea = ai.number.dineArea;
                    var tile = ai.customer.dineArea.data.p;
                    ai.customer.OnBorn(tile, false);
                    return BTreeResult.SUCCESS;
                }),
                BTreeActionNode.Create("WaitAppear", AICustomerAction.WaitBorn),
                BTreeActionNode.Create("ChangeStateToBar", (input, dt)=>{
                    var ai = (AICustomer)input;
                    // Repeats ArrivedBar's release and seating, because this tree has no walk to
                    // the bar, and then moves to AtBar.
                    if (ai.number != null)
                    {
                        ai.number.bUsing = false;
                    }
                    if (ai.customer.dineArea != null)
                    {
                        ai.customer.dineArea.Sit();
                        ai.customer.Sit();
                    }
                    ai.ChangeState(CustomerState.AtBar);
                    return BTreeResult.SUCCESS;
                }),
            });

            // The customer thinks, then orders, then loops WaitService while CheckOrder succeeds,
            // running DecPatienceRoot on each pass. Settle accounts follows.
            var atBar = BTreeSequenceNode.Create("AtBar", new List<BTreeBaseNode>{
                BTreeSequenceNode.Create("Think",new List<BTreeBaseNode>{
                    BTreeActionNode.Create("ThinkBegin", AICustomerAction.OnThinkBegan),
                    BTreeActionNode.Create("Thinking", AICustomerAction.OnThinking),
                    BTreeActionNode.Create("ThinkEnd", AICustomerAction.OnThinkEnded),
                }),
                BTreeActionNode.Create("Order", AICustomerAction.OnOrder),
                BTreeWhileNode.Create("WaitService", 
                    BTreeActionNode.Create("IfNotOrdered", AICustomerAction.CheckOrder), 
                    DecPatienceRoot.Clone(),
                    BTreeResult.FAILURE),
                settleAccountsRoot.Clone(),
            });

            // Fires the optional onLeaveBegan callback, walks to the exit, then sets OutRoom and
            // returns BREAK.
            var leaveRoom = BTreeSequenceNode.Create("Leave", new List<BTreeBaseNode>( ){
                BTreeActionNode.Create("LeaveRoomBegan", (input, dt)=>{
                    var ai = (AICustomer)input;
                    if(ai.onLeaveBegan != null)
                    {
                        ai.onLeaveBegan();
                    }
                    return BTreeResult.SUCCESS;
                }),
                root.Clone(),
                BTreeActionNode.Create("SetState", (input, dt)=>{
                    var ai = (AICustomer)input;
                    ai.ChangeState(CustomerState.OutRoom);
                    return BTreeResult.BREAK;
                })
            });

            // Runs in the OutRoom state. It calls the customer's OnLeaveEnded and then the
            // optional onLeaveEnded callback; it makes no further state change.
            var outRoom = BTreeActionNode.Create("OutRoom", (input, dt)=>{
                var ai = (AICustomer)input;
                ai.customer.OnLeaveEnded();
                if(ai.onLeaveEnded != null)
                {
                    ai.onLeaveEnded();
                }

                return BTreeResult.SUCCESS;
            });

            // A CustomerState that is missing from this map has no subtree to run.
            Dictionary<CustomerState, BTreeBaseNode> branch = new Dictionary<CustomerState, BTreeBaseNode>()
            {
                { CustomerState.EnterRoom, enterRoom },
                { CustomerState.AtBar, atBar },
                { CustomerState.Leave, leaveRoom },
                { CustomerState.OutRoom, outRoom }
            };

            // The selector returns ai.state, so changing the state on one tick picks a different
            // branch on the next.
            m_NodeAI = BTreeSwitchNode<CustomerState>.Create("GuideCustomerAI", (input, dt)=>{
                var ai = (AICustomer)input;
                return ai.state;
            }, branch);

            
        }
    }
}
