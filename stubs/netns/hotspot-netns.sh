#!/bin/bash
# Stand-in for the hotspot PC's two network cards (011_RaldeZa): network namespaces joined by veth pairs.
#   $NS        : the service's namespace: lan0 192.168.77.2/24 (LAN card), wlan0 10.0.0.1/24 (WLAN card)
#   $NS-lan    : the LAN side: uplink0 192.168.77.1 (run the upstream DNS stand-in here)
#   $NS-client : a WLAN client: cl0, no address until it asks the hotspot's DHCP server
# NS is $HS_NS, default "hotspot".
# Usage: hotspot-netns.sh up | down | dhcp   (dhcp: udhcpc in $NS-client; this script is its event script)
set -e
NS=${HS_NS:-hotspot}; LANNS=$NS-lan; CLNS=$NS-client

case "$1" in
up)
    ip netns add $NS; ip netns add $LANNS; ip netns add $CLNS
    ip link add lan0 netns $NS type veth peer name uplink0 netns $LANNS
    ip link add wlan0 netns $NS type veth peer name cl0 netns $CLNS
    ip -n $NS addr add 192.168.77.2/24 dev lan0
    ip -n $NS addr add 10.0.0.1/24 dev wlan0
    ip -n $LANNS addr add 192.168.77.1/24 dev uplink0
    for n in $NS $LANNS $CLNS; do ip -n $n link set lo up; done
    ip -n $NS link set lan0 up; ip -n $NS link set wlan0 up
    ip -n $LANNS link set uplink0 up; ip -n $CLNS link set cl0 up
    ip -n $NS route add default via 192.168.77.1
    # each namespace gets its own resolv.conf (ip netns exec mounts it over /etc/resolv.conf)
    mkdir -p /etc/netns/$NS /etc/netns/$LANNS /etc/netns/$CLNS
    echo "nameserver 192.168.77.1" > /etc/netns/$NS/resolv.conf
    echo "nameserver 127.0.0.1" > /etc/netns/$LANNS/resolv.conf
    echo "nameserver 10.0.0.1" > /etc/netns/$CLNS/resolv.conf
    ;;
down)
    for n in $CLNS $LANNS $NS; do ip netns del $n 2>/dev/null || true; rm -rf /etc/netns/$n; done
    ;;
dhcp)
    ip netns exec $CLNS udhcpc -f -q -n -t 5 -i cl0 -s "$(readlink -f "$0")"
    ;;
bound|renew)
    # udhcpc event (inside $NS-client): take the lease
    ip addr flush dev "$interface"
    ip addr add "$ip/$mask" dev "$interface"
    [ -n "$router" ] && ip route replace default via "${router%% *}" dev "$interface"
    [ -n "$dns" ] && echo "nameserver ${dns%% *}" > /etc/netns/$CLNS/resolv.conf
    echo "lease $ip/$mask router $router dns $dns"
    ;;
deconfig|leasefail|nak)
    ;;
*)
    echo "usage: $0 up|down|dhcp" >&2; exit 1
    ;;
esac
