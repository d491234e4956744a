/*
 * Shows a level hint hand that points at the next useful step while no forced guide is running.
 * IsNeedShowHand picks a target in priority order: serve a held dish to a customer, or cook a held
 * intermediate food toward something ordered. Failing those, it sends fully burnt food to the
 * garbage or starts a cooker on the recipe chain of a customer's order. The chosen position is
 * stored in _handPos, which ShowHand uses. Customer and cooker events update the inherited _start
 * and _lastOperationTime fields, and the subscriptions made in Start are removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotForceGuideForLevel : NotForceGuide,
    IEventHandler<CustomerEvent>,
    IEventHandler<CookerResponse>,
    IEventHandler<CookerDone>
{
    private Vector3 _handPos;
    private Content _cooker;

    protected override void Start()
    {
        base.Start();

        _start = false;
        // _start stays false until the first customer order event arrives; the inherited
        // _delayTime is set to 8.0 here.
        _delayTime = 8.0f;
        _cooker = null;
        EventManager.Instance.Subscribe<CustomerEvent>(this);
        EventManager.Instance.Subscribe<CookerResponse>(this);
        EventManager.Instance.Subscribe<CookerDone>(this);
    }

    protected override bool IsRunningGuide()
    {
        return LevelManager.Instance && LevelManager.Instance.IsInGuide();
    }
    public void ManualShowHand()
    {
        // The hand is created once through GetHand's callback and then reused; a hand that is
        // already visible is not moved again.
        if (!IsRunningGuide() && IsNeedShowHand())
        {
            if (_hand == null)
            {
                GetHand((hand) =>{ 
                    _hand = hand;
                ShowHand(_hand.transform);
                });
            }
            else
            {
                if (!_hand.activeSelf)
                {
                    ShowHand(_hand.transform);
                }
            }
        }
    }
    protected override void ShowHand(Transform hand)
    {
        hand.gameObject.SetActive(true);
        hand.SetParent(transform);
        hand.position = _handPos;
    }

    protected override bool IsNeedShowHand()
    {
        // _cooker is cleared on every check and set only when a cooker becomes the target, so
        // CookerResponse matches only the cooker currently pointed at.
        _cooker = null;
        if (!LevelManager.Instance.IsGameRunning())
        {
            // Outside a running game the guide is hidden and no hand is wanted.
            OnHideGuide();
            return false;
        }
        bool needShowHand = false;
        Vector3 handPos = Vector3.zero;
        needShowHand = DirectServerCustomer(out handPos);
        if (!needShowHand)
        {
            Waiter waiter = LevelManager.Instance.GetWaiter();
            // With two held foods, first try to cook one further. If that fails and the level
            // target is not 2, point at the garbage when both foods are burnt.
            if (waiter.foodList.Count == 2)
            {
                needShowHand = CheckMidFood(waiter.foodList, out handPos);
                if (!needShowHand && LevelManager.Instance.GetGameBehaviour().GetLevelData().target != 2)
                {
                    needShowHand = IsAllBurn(waiter.foodList);
                    if (needShowHand)
                    {
                        Content garbage = LevelManager.Instance.GetMap().FindGarbage();
                        handPos = GetCookerHandPos(garbage);
                    }
                }
            }
            else if (waiter.foodList.Count == 1)
            {
                // With one held food, try cooking it further and otherwise start a new cook for an
                // order; with no food held, go straight to cooking.
                needShowHand = CheckMidFood(waiter.foodList, out handPos);
                if (!needShowHand)
                {
                    needShowHand = CookFood(out handPos);
                }
            }
            else
            {
                needShowHand = CookFood(out handPos);
            }
        }

        // _handPos is overwritten even when no hand is needed; in that case it holds whatever the
        // last check left, zero in most paths.
        _handPos = handPos;
        return needShowHand;
    }

    public bool IsAllBurn(List<Food> foodList)
    {
        // An empty list counts as all burnt.
        bool allBurn = true;
        foreach (var food in foodList)
        {
            if (!food.Scorched)
            {
                allBurn = false;
            }
        }
        return allBurn;
    }

    /// <summary>
    /// Checks held foods in hand order, then customers in list order. Returns the first ordering
    /// customer who ordered an unburnt held dish or is hungry, and sets handPos to that customer's
    /// centre.
    /// </summary>
    public bool DirectServerCustomer(out Vector3 handPos)
    {
        handPos = Vector3.zero;
        List<AICustomer> customerList = LevelManager.Instance.GetCustomerList();
        List<Food> list = LevelManager.Instance.GetWaiter().foodList;

        foreach (var food in list)
        {
            if (food.IsDish && !food.Scorched)
            {
                for (int i = 0; i < customerList.Count; i++)
                {
                    AICustomer aICustomer = customerList[i];
                    if (aICustomer != null)
                    {
                        Customer customer = aICustomer.customer;
                        if (customer != null && customer.IsOrderState())
                        {
                            if (customer.IsInOrder(food.data.id) || customer.IsHungry)
                            {
                                handPos = customer.GetCustomerCenter();
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// For each unburnt held food, finds an ordering customer who needs it as a raw ingredient;
    /// IsRawInOrder yields the ordered food as cutFood. It then finds the recipe taking the held
    /// food toward that order and a cooker for it that can start.
    /// </summary>
    public bool CheckMidFood(List<Food> foodList, out Vector3 handPos)
    {
        handPos = Vector3.zero;

        List<AICustomer> customerList = LevelManager.Instance.GetCustomerList();

        foreach (var food in foodList)
        {
            if (food.Scorched) continue;
            for (int i = 0; i < customerList.Count; i++)
            {
                AICustomer aICustomer = customerList[i];
                if (aICustomer == null) continue;
                Customer customer = aICustomer.customer;
                if (customer == null) continue;
                if (customer.IsOrderState())
                {
                    Food cutFood = null;
                    if (customer.IsRawInOrder(food.data.id, out cutFood))
                    {
                        // Looks first for a direct recipe: one whose output is the ordered food
                        // and whose inputs include the held food.
                        TableMethods fatherMethod = FindMethods(food.data.id, cutFood.data.id);
                        if (fatherMethod == null)
                        {
                            var list = new List<TableMethods>();
                             // Otherwise it walks the recipe chain leading to the ordered food and
                             // takes the first step whose inputs include the held food. If none
                             // does, fatherMethod stays null and FindCookerCanStart returns null.
                             FindMethods(cutFood.data.id, list);

                            foreach (var method in list)
                            {
                                if (method.inputs != null)
                                {
                                    foreach (var input in method.inputs)
                                    {
                                        if (input == food.data.id)
                                        {
                                            fatherMethod = method;
                                            break;
                                        }
                                    }
                                }
                                if (fatherMethod != null)
                                {
                                    break;
                                }
                            }
                        }
                        var cooker = FindCookerCanStart(fatherMethod);
                        if (cooker)
                        {
                            _cooker = cooker;
                            handPos = GetCookerHandPos(cooker);
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns what the table manager's GetMethods yields for a recipe whose output is food and
    /// whose inputs contain midFoodId.
    /// </summary>
    TableMethods FindMethods(int midFoodId, int food)
    {
        return LevelManager.Instance.CurrentWorlMap.tableManager.GetMethods((item) =>
        {
            bool isOutputFood = item.outputs == food;
            bool isInputMid = false;
            if (isOutputFood && item.inputs != null)
            {
                foreach (var input in item.inputs)
                {
                    if (input == midFoodId)
                    {
                        isInputMid = true;
                        break;
                    }
                }
            }
            return isOutputFood && isInputMid;
        });
    }

    /// <summary>
    /// Collects the recipe chain backwards from a food: the recipe producing it, then, while that
    /// recipe has exactly one input, the recipe producing that input. For example, if A is made
    /// from B alone and B from C, this yields A's recipe and then B's recipe. A recipe with several
    /// inputs, or no recipe found, ends the chain.
    /// </summary>
    void FindMethods(int food, List<TableMethods> mList)
    {
        var method = LevelManager.Instance.CurrentWorlMap.tableManager.GetMethods((item) =>
        {
            bool isOutputFood = item.outputs == food;

            return isOutputFood;
        });

        if (method != null)
        {
            mList.Add(method);
            if (method.inputs != null && method.inputs.Length==1)
            {
                FindMethods(method.inputs[0], mList);
            }
        }

    }

    /// <summary>
    /// Uses the customer from GetCustomer and walks each ordered food's recipe chain from the final
    /// step toward raw inputs. A startable cooker that already has output on any of its methods is
    /// chosen at once. At the last step, a found cooker is taken if CanStart holds; otherwise the
    /// whole search returns false without trying further orders.
    /// </summary>
    private bool CookFood(out Vector3 handPos)
    {
        handPos = Vector3.zero;
        Customer customer = GetCustomer();
        if (customer != null && customer.orders!=null && customer.orders.Count>0)
        {
            foreach (var food in customer.orders)
            {
                List<TableMethods> mList = new List<TableMethods>();
                FindMethods(food.data.id, mList);
                if (mList.Count>0)
                {
                    for (int i = 0; i < mList.Count; i++)
                    {
                        var method = mList[i];
                        var cooker = FindCookerCanStart(method);
                        if (cooker)
                        {
                            bool haveOutputFood = false;
                            foreach (var item in cooker.MethodsList)
                            {
                                if (item.HaveOutput())
                                {
                                    haveOutputFood = true;
                                }
                            }
                            if (haveOutputFood)
                            {
                                _cooker = cooker;
                                handPos = GetCookerHandPos(cooker);
                                return true;
                            }
                            else
                            {
                                if (i == mList.Count - 1)
                                {
                                    if (cooker.CanStart())
                                    {
                                        _cooker = cooker;
                                        handPos = GetCookerHandPos(cooker);
                                        return true;
                                    }
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first cooker on the map registered for the recipe's id whose CanStart is true,
    /// or null for a null recipe or no match.
    /// </summary>
    protected Content FindCookerCanStart(TableMethods method)
    {
        if (method == null)
        {
            return null;
        }
        List<Content> cookers = LevelManager.Instance.GetMap().FindCookerByMethod(method.id);
        if (cookers != null && cookers.Count > 0)
        {
            for (int i = 0; i < cookers.Count; i++)
            {
                if (cookers[i].CanStart())
                {
                    return cookers[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Points at the cooker's check object when it has one, otherwise at the cooker itself; a
    /// missing cooker gives Vector3.one.
    /// </summary>
    Vector3 GetCookerHandPos(Content cooker)
    {
        if (cooker)
        {
            Vector3 handPos = cooker.transform.position;
            if (cooker.check)
            {
                handPos = cooker.check.transform.position;
            }

            return handPos;
        }
        return Vector3.one;
    }

    /// <summary>
    /// Prefers the first ordering customer who is not hungry, and falls back to the first ordering
    /// customer of any kind.
    /// </summary>
    Customer GetCustomer()
    {
        List<AICustomer> customerList = LevelManager.Instance.GetCustomerList();

        for (int i = 0; i < customerList.Count; i++)
        {
            AICustomer aICustomer = customerList[i];
            if (aICustomer != null)
            {
                Customer customer = aICustomer.customer;
                if (customer != null && customer.IsOrderState() && !customer.IsHungry)
                {
                    return customer;
                }
            }
        }

        for (int i = 0; i < customerList.Count; i++)
        {
            AICustomer aICustomer = customerList[i];
            if (aICustomer != null)
            {
                Customer customer = aICustomer.customer;
                if (customer != null && customer.IsOrderState())
                {
                    return customer;
                }
            }
        }

        return null;
    }

    public void OnNotify(CustomerEvent msg)
    {
        if (msg.state == CustomerEvent.CustomerState.Order)
        {
            if (!_start)
            {
                // The first order event starts the hints; if the player has not acted yet,
                // _lastOperationTime is set 3 seconds into the past.
                _start = true;
                if (!_haveOperation)
                {
                    _lastOperationTime = Time.time - 3.0f;
                }
            }
        }
        else if (msg.state == CustomerEvent.CustomerState.Leave)
        {
            // When a customer leaves while the hand is showing, the target is rechecked and the
            // hand is moved to the new target or hidden.
            if (_hand && _hand.gameObject.activeSelf)
            {
                if (IsNeedShowHand())
                {
                    ShowHand(_hand.transform);
                }
                else
                {
                    OnHideGuide();
                }
            }
        }
    }

    public void OnNotify(CookerResponse msg)
    {
        // Only responses from the cooker the hand points at count as player operations.
        if (msg.cooker != null && msg.cooker == _cooker)
        {
            _lastOperationTime = Time.time;
        }
    }

    public void OnNotify(CookerDone msg)
    {
        // Any finished cook, from any cooker, sets the last operation 3 seconds into the past.
        _lastOperationTime = Time.time - 3.0f;
    }
    private void OnDestroy()
    {
        // Pairs with the three subscriptions made in Start.
        EventManager.Instance.Unsubscribe<CustomerEvent>(this);
        EventManager.Instance.Unsubscribe<CookerResponse>(this);
        EventManager.Instance.Unsubscribe<CookerDone>(this);
    }
}
